/*
 * Position, parenting and size helpers for Unity objects. GameObject overloads forward to their
 * transform. Every local-position setter rebuilds localPosition with each axis passed through
 * Globals.RoundToNearest, and the Translate methods add an offset to the current position and pass
 * it to a setter, so they round too. The edge helpers combine local position with half the
 * renderer's size divided by the tk2d camera's scale. The World variants add only the immediate
 * parent's local position.
 */
using UnityEngine;

namespace Extensions
{ 
    public static partial class GeneralExtensions
    {
		public static Vector3 GetLocalPosition(this GameObject instance)
		{
			return instance.transform.GetLocalPosition();
		}

		public static void SetLocalPosition(this GameObject instance, Vector2 value)
		{
			instance.transform.SetLocalPosition(value);
		}

		public static void SetLocalPosition(this GameObject instance, float x, float y, float z)
		{
			instance.transform.SetLocalPosition(x, y, z);
		}

		public static void SetLocalX(this GameObject instance, float x)
		{
			instance.transform.SetLocalX(x);
		}

		/// <summary>
		/// Goes through the Transform's Component overload, which activates this same GameObject.
		/// </summary>
		public static void Activate(this GameObject instance)
		{
			instance.transform.Activate();
		}

		public static void Deactivate(this GameObject instance)
		{
			instance.transform.Deactivate();
		}

		/// <summary>
		/// Reaches the Component overload below through ancestor.transform, so the scale is reset
		/// as well.
		/// </summary>
		public static void SetParent(this Component instance, GameObject ancestor)
		{
			instance.SetParent(ancestor.transform);
		}

		public static Vector3 GetLocalPosition(this Component instance)
		{
			return instance.transform.localPosition;
		}

		public static Vector3 GetWorldPosition(this Component instance)
		{
			return instance.transform.position;
		}

		public static void SetLocalPosition(this Component instance, Vector2 value)
		{
			// A 2D value keeps the current z, though that z is also passed through the rounding.
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(value.x), Globals.RoundToNearest(value.y), Globals.RoundToNearest(instance.transform.localPosition.z));
		}

		public static void SetLocalPosition(this Component instance, Vector3 value)
		{
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(value.x), Globals.RoundToNearest(value.y), Globals.RoundToNearest(value.z));
		}

		public static void SetLocalPosition(this Component instance, float x, float y, float z)
		{
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(x), Globals.RoundToNearest(y), Globals.RoundToNearest(z));
		}

		public static void SetLocalPosition(this Component instance, float x, float y)
		{
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(x), Globals.RoundToNearest(y), Globals.RoundToNearest(instance.transform.localPosition.z));
		}

		public static void SetLocalX(this Component instance, float x)
		{
			// Only x changes in value, but y and z are re-rounded from their current values.
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(x), Globals.RoundToNearest(instance.transform.localPosition.y), Globals.RoundToNearest(instance.transform.localPosition.z));
		}

		public static void SetLocalY(this Component instance, float y)
		{
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(instance.transform.localPosition.x), Globals.RoundToNearest(y), Globals.RoundToNearest(instance.transform.localPosition.z));
		}

		public static void SetLocalZ(this Component instance, float z)
		{
			instance.transform.localPosition = new Vector3(Globals.RoundToNearest(instance.transform.localPosition.x), Globals.RoundToNearest(instance.transform.localPosition.y), Globals.RoundToNearest(z));
		}

		public static void Translate(this Component instance, Vector2 value)
		{
			// The cast drops z from the current position, and the Vector2 setter then keeps the
			// existing z.
			instance.SetLocalPosition(value + (Vector2)instance.transform.localPosition);
		}

		public static void Translate(this Component instance, Vector3 value)
		{
			instance.SetLocalPosition(value + instance.transform.localPosition);
		}

		public static void TranslateX(this Component instance, float x)
		{
			instance.SetLocalPosition(new Vector2(x, 0) + (Vector2)instance.transform.localPosition);
		}

		public static void TranslateY(this Component instance, float y)
		{
			instance.SetLocalPosition(new Vector2(0, y) + (Vector2)instance.transform.localPosition);
		}

		public static void SetParent(this Component instance, Component ancestor)
		{
			instance.transform.parent = ancestor.transform;
			// After the new parent is assigned, localScale is forced to Globals.OneVector, so any
			// scale the object had before is discarded.
			instance.ResetScale();
		}

		public static void ResetScale(this Component instance)
		{
			instance.transform.localScale = Globals.OneVector;
		}

		public static float GetWidth(this Component instance)
		{
			// Divides the renderer's world-bounds width by the tk2dCamera instance's x scale; this
			// needs a renderer on the same GameObject.
			return instance.renderer.bounds.size.x / tk2dCamera.inst.transform.localScale.x;
		}

		public static float GetHeight(this Component instance)
		{
			return instance.renderer.bounds.size.y / tk2dCamera.inst.transform.localScale.y;
		}

		public static float GetLeftEdge(this Component instance)
		{
			// Treats the position as the centre: position 10 and width 4 give a left edge of 8.
			return Globals.RoundToNearest(instance.GetLocalPosition().x - instance.GetWidth() * 0.5f);
		}

		public static float GetRightEdge(this Component instance)
		{
			return Globals.RoundToNearest(instance.GetLocalPosition().x + instance.GetWidth() * 0.5f);
		}

		public static float GetTopEdge(this Component instance)
		{
			return Globals.RoundToNearest(instance.GetLocalPosition().y + instance.GetHeight() * 0.5f);
		}

		public static float GetBottomEdge(this Component instance)
		{
			return Globals.RoundToNearest(instance.GetLocalPosition().y - instance.GetHeight() * 0.5f);
		}

		public static float GetWorldLeft(this Component instance)
		{
			// Adds only the parent's local position, so offsets from higher ancestors and any
			// parent scaling are ignored; a parentless object throws here.
			return instance.GetLeftEdge() + instance.transform.parent.GetLocalPosition().x;
		}

		public static float GetWorldRight(this Component instance)
		{
			return instance.GetRightEdge() + instance.transform.parent.GetLocalPosition().x;
		}

		public static float GetWorldTop(this Component instance)
		{
			return instance.GetTopEdge() + instance.transform.parent.GetLocalPosition().y;
		}

		public static float GetWorldBottom(this Component instance)
		{
			return instance.GetBottomEdge() + instance.transform.parent.GetLocalPosition().y;
		}
    }
}
