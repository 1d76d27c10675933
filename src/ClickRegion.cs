/*
 * Keeps a rectangular hit area tied to a target object: the center is the target's local position
 * plus a fixed offset, and each edge lies half the given size away from that center.
 * PositionOnScreen does the reverse, moving the target so that its offset center lands on an input
 * point, optionally held inside margins.
 */
using UnityEngine;
using GeneralExtensions = Extensions.GeneralExtensions;

 public class ClickRegion {
	

	public  GameObject Target;
	public  tk2dButton Button;
	Vector2 _touchPadding;
	Vector2 _Padding;
	
	public ClickRegion(GameObject TargetGameObject, Vector2 size, Vector2 offset)
	{
		this.Target = TargetGameObject;
		
		
		Button = Target.GetComponent<tk2dButton>();
		
		if (Button==null)
		{
			Button = Target.GetComponentInChildren<tk2dButton>();
		}
		
		// Half extents, so each edge is the center plus or minus these; a 40 by 20 size gives 20
		// and 10.
		_touchPadding = new Vector2( Globals.RoundToNearest(size.x*0.5f), Globals.RoundToNearest(size.y*0.5f) );
		
		_Padding=offset;
	}
	
	
	public Vector2 GetCenter()
	{
		return new Vector2(GeneralExtensions.GetLocalPosition(Target).x  +  _Padding.x,
							GeneralExtensions.GetLocalPosition(Target).y +  _Padding.y);
	}
	
	
		
	public  void PositionOnScreen(Vector2 inputPos, float[] paddingFixedSize)
	{
		
		// Makes the input point relative to the parent's position, so the target must have a
		// parent.
		inputPos-=(Vector2)Target.transform.parent.position;
		
		
		
		Vector2 myPos = inputPos+_Padding;
		
		// check if widget touch the padding of parent widget. if it touch them. it will be stuck at the margin.
		if (paddingFixedSize!=null)
		{	
			// Index 3 and 2 bound x, and index 1 and 0 bound y, so the array needs at least four
			// entries.
			myPos.x = Globals.ClampFloat(myPos.x, paddingFixedSize[3], paddingFixedSize[2]);
			myPos.y = Globals.ClampFloat(myPos.y, paddingFixedSize[1], paddingFixedSize[0]);
		}
		
		
		GeneralExtensions.SetLocalPosition(Target, myPos);
	}
	
	
	public float GetTop()
	{
		return GetCenter().y + _touchPadding.y;
	}
	public float GetBottom()
	{
		return GetCenter().y - _touchPadding.y;
	}
	public float GetRight()
	{
		return GetCenter().x + _touchPadding.x;
	}
	public float GetLeft()
	{
		return GetCenter().x - _touchPadding.x;
	}
	
}
