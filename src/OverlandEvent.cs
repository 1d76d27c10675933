/*
 * Shows a fixed event animation at a given x instead of a random one, and never recycles it,
 * because Reposition does nothing. d_Index stays -1 until SetChoiceIndex is called, so
 * GetCurrentChoice needs that call first.
 */
using Extensions;
using UnityEngine;

public class OverlandEvent : OverlandDeco
{
	private EventEntry d_Deco;
	private int d_Index = -1;

	public void SetupEvent(EventEntry v_Deco, float f_Direction, float f_PositionX)
	{
		d_Deco = v_Deco;

		d_Index = -1;
		Speed = f_Direction;
		Depth = 0f;

		v_Animation.Refresh(true, d_Deco.Name, true);
		v_Animation.FlipX(Speed > 0f);

		GeneralExtensions.SetLocalPosition(this, f_PositionX, 0f);

		ApplyDepth();
		GeneralExtensions.TranslateX(v_Animation, -f_Direction * GeneralExtensions.GetWidth(v_Animation) * 0.5f);
	}

	public EventEntry GetEventData()
	{
		return d_Deco;
	}

	public int GetChoiceIndex()
	{
		return d_Index;
	}

	public EventStep GetCurrentChoice()
	{
		return d_Deco.Steps[d_Index];
	}

	protected override void Reposition()
	{
	}

	public void SetChoiceIndex(int n_Index)
	{
		d_Index = n_Index;
	}
}
