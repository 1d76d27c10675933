/*
 * Gives indexed access to inspector-assigned GameObjects and their common components; an index
 * outside v_Objects throws, and a missing component makes GetComponent return null.
 */
using UnityEngine;

public class Container : MonoBehaviour
{
	public GameObject[] v_Objects;
	
	public T GetComponentAt<T>(int a_Index) where T : Component
	{
		return v_Objects[a_Index].GetComponent<T>();
	}
	public GameObject GetObject(int a_Index)
	{
		return v_Objects[a_Index];
	}
	public tk2dSprite GetSprite(int a_Index)
	{
		return v_Objects[a_Index].GetComponent<tk2dSprite>();
	}
	public tk2dTextMesh GetTextMesh(int a_Index)
	{
		return v_Objects[a_Index].GetComponent<tk2dTextMesh>();
	}
	public tk2dButton GetButton(int a_Index)
	{
		return v_Objects[a_Index].GetComponent<tk2dButton>();
	}
}
