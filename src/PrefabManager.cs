/*
 * Holds textures and prefab references assigned to this component, plus a static helper that
 * instantiates a given prefab and parents the copy under the tk2d camera's transform through
 * Globals.AttachToCamera.
 */
using System;
using UnityEngine;

/**
 * Manager class for prefab objects.
 **/
public class PrefabManager : MonoBehaviour
{
	//------------------- PREFABS -------------------
	public Texture2D v_Cursor;
	public Texture2D v_TransparentPixel;
	public GameObject v_Prefab_AudioControl;
	public GameObject v_Prefab_Hero;
	public GameObject v_Prefab_Enemy;
	public GameObject v_Prefab_NPC;
	public GameObject v_Prefab_ItemActive;
	public GameObject v_Prefab_ItemActiveSkill;
	public GameObject v_Prefab_ItemPassive;
	public GameObject v_Prefab_ItemPotion;
	public GameObject v_Prefab_Fading;
	public GameObject v_Prefab_Effect;
	public GameObject v_Prefab_Shadow;
	public GameObject v_Prefab_Achievement;
	public GameObject v_Prefab_TextMesh;
	public GameObject v_Prefab_ControllerCursor;

	/// <summary>
	/// Shared across the program; Globals.LoadScene sets it back to null on every scene change, so
	/// a stale instance from an earlier scene is dropped.
	/// </summary>
	public static PrefabManager pPrefabManagerGlobalInstance = null;
	
	/**
	 * Create an instance of a prefab and return it.
	 **/
	public static GameObject SpawnAndAttach( GameObject pPrefab )
	{
		GameObject pInstance;
		pInstance = UnityEngine.Object.Instantiate(pPrefab) as GameObject;
		// Parenting to the camera makes the spawned object move with it.
		Globals.AttachToCamera( pInstance.transform );
		return pInstance;
	}
}
