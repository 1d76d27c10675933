/*
 * Scrolls a randomly chosen background animation across the stage and recycles it. Setup and
 * Reposition each pick a new animation and push it clear of the trees in the static TreeAnimations
 * list, which all instances share, then set its depth. CheckOffscreen must be called as the layer
 * moves: once the sprite passes StageEdge on the side Speed heads toward, Reposition places it
 * beyond the opposite edge.
 */
using System.Collections.Generic;
using System.Linq;
using Extensions;
using UnityEngine;

public class OverlandDeco : MonoBehaviour
{
	public Animation2D v_Animation;

	public static List<string> AnimationNames;
	public static List<Animation2D> TreeAnimations;

	protected float Speed;
	protected float Depth;

	protected static readonly float DepthStep = 20f;
	protected static readonly float SpawnMargin = 50f;
	protected static readonly float StageEdge = 165f;

	public void Setup(int n_Sort, float f_Direction)
	{
		Speed = f_Direction;
		Depth = n_Sort;

		DoSetup_Animation();

		GeneralExtensions.SetLocalPosition(this, RandomUtil.Range(-200f, 200f), 0f);

		Process_Trees();
		ApplyDepth();
	}

	public void CheckOffscreen()
	{
		var f_Position = GetWorldX();

		if ((Speed >= 0f && f_Position - GeneralExtensions.GetWidth(v_Animation) * 0.5f >= StageEdge) ||
		    (Speed < 0f && f_Position + GeneralExtensions.GetWidth(v_Animation) * 0.5f <= -StageEdge))
			Reposition();
	}

	protected virtual void Reposition()
	{
		DoSetup_Animation();

		// With a width of 30, the new world x lies between 200 and 250 units out, on the side
		// opposite Speed when Speed is 1 or -1. The parent's x is subtracted to turn this into a
		// local position.
		var dist_Min = StageEdge + GeneralExtensions.GetWidth(v_Animation) + 5f;
		var dist_Max = dist_Min + SpawnMargin;

		GeneralExtensions.SetLocalX(this, -Speed * RandomUtil.Range(dist_Min, dist_Max) -
		                                  GeneralExtensions.GetLocalPosition(transform.parent).x);

		Process_Trees();
		ApplyDepth();
	}

	protected void ApplyDepth()
	{
		var parts = v_Animation.GetFramePrefix().Split('_');
		// The frame prefix needs an underscore. With Depth 3, z is -23 for Front and 23 otherwise,
		// and Random chooses either one half the time.
		var b_IsFront = parts[1] == "Front" || (parts[1] == "Random" && RandomUtil.RollChance(0.5f));

		GeneralExtensions.SetLocalZ(this, b_IsFront ? -DepthStep - Depth : DepthStep + Depth);
	}

	private void DoSetup_Animation()
	{
		v_Animation.Refresh(true, GeneralExtensions.PickRandom(AnimationNames), true);
		v_Animation.FlipX(RandomUtil.RollChance(0.5f));

		// Keeps the shared tree list in step with whether the current prefix contains Tree.
		if (v_Animation.GetFramePrefix().Contains("Tree"))
		{
			if (!TreeAnimations.Contains(v_Animation))
				TreeAnimations.Add(v_Animation);
		}
		else if (TreeAnimations.Contains(v_Animation)) TreeAnimations.Remove(v_Animation);
	}

	private void Process_Trees()
	{
		var b = false;
		do
		{
			b = false;
			// On each overlap, this sprite moves to the far side of the tree, 16 to 48 units past
			// its edge against the direction of travel. The scan then starts again, because the
			// move can cause a new overlap.
			foreach (var v2 in TreeAnimations)
				if (v2 != v_Animation)
					if (GeneralExtensions.OverlapsVertically(v_Animation, v2))
					{
						b = true;
						var value = RandomUtil.Range(16f, 48f);
						if (Speed >= 0f)
							GeneralExtensions.SetLocalX(this, GeneralExtensions.GetWorldLeft(v2) - GeneralExtensions.GetWidth(v_Animation) * 0.5f - value -
							                                  GeneralExtensions.GetLocalPosition(transform.parent).x);
						else if (Speed < 0f)
							GeneralExtensions.SetLocalX(this, GeneralExtensions.GetWorldRight(v2) + GeneralExtensions.GetWidth(v_Animation) * 0.5f + value -
							                                  GeneralExtensions.GetLocalPosition(transform.parent).x);
						break;
					}
		} while (b);
	}

	public float GetWorldX()
	{
		return GeneralExtensions.GetLocalPosition(this).x + GeneralExtensions.GetLocalPosition(transform.parent).x;
	}
}
