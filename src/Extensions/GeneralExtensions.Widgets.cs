/*
 * Helpers for tk2d buttons and sprites, plus overlap tests between components. IsAShadow matches
 * the object name against the two names Shadow exposes.
 */
using UnityEngine;

namespace Extensions
{ 
	public static partial class GeneralExtensions
	{
		public static bool IsAShadow(this Component instance)
		{
			return instance.name == Shadow.AnimatedShadowName || instance.name == Shadow.ShadowName;
		}
		
		public static bool IsEnabled(this tk2dButton instance)
		{
			return instance.enabled;
		}
		
		public static void SetButtonEnabled(this tk2dButton instance, bool value, bool setColor = true)
		{
			instance.enabled = value;
			if (setColor)
			{
				if (value)
				{
					instance.GetComponent<tk2dSprite>().color = Color.white;
				}
				else
				{
					// A disabled button's sprite is tinted grey unless setColor is false.
					// Re-enabling sets white, so any earlier tint is not restored.
					instance.GetComponent<tk2dSprite>().color = new Color32(100, 100, 100, 255);
				}
			}
		}
		
		public static void SetText(this tk2dButton instance, string text)
		{
			// Expects a child named "TextMesh" that carries a tk2dTextMesh; without one, the chain
			// throws.
			instance.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().SetText(text);
		}
		
		public static void SetColor(this tk2dButton instance, Color color)
		{
			instance.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().SetColor(color);
		}
		
		public static void SetAlpha(this tk2dSprite instance, float value)
		{
			instance.color = new Color(instance.color.r, instance.color.g, instance.color.b, value);
		}
		
		public static bool OverlapsHorizontally(this Component instance, Component other)
		{
			// Compares local edges, so the result reflects positions only within each component's
			// own parent space.
			return instance.GetLeftEdge() <= other.GetRightEdge() && instance.GetRightEdge() >= other.GetLeftEdge();
		}
		
		public static bool OverlapsVertically(this Component instance, Component other)
		{
			// Tests left and right edges with parent offsets added, so it measures horizontal
			// span, as the method above does, but with those offsets included.
			return instance.GetWorldLeft() <= other.GetWorldRight() && instance.GetWorldRight() >= other.GetWorldLeft();
		}
	}
}
