/*
 * Extension methods that show or hide Unity objects by setting the active flag on each component's
 * GameObject. The list and array forms loop over their elements and call the single-component
 * Activate or Deactivate, so every path ends in GameObject.SetActive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Extensions
{ 
	public static partial class GeneralExtensions
    {
		public static void Deactivate<T>(this List<T> array) where T : Component
		{
			foreach (T t in array)
			{
				t.Deactivate();
			}
		}
		
		public static void Activate<T>(this List<T> array) where T : Component
		{
			foreach (T t in array)
			{
				t.Activate();
			}
		}
		
		public static void Deactivate(this Component[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Deactivate();
			}
		}
		
		public static void Activate(this Component[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Activate();
			}
		}
		
		public static void SetVisible(this Component instance, bool value)
		{
			instance.gameObject.SetActive(value);
		}
		
		/// <summary>
		/// Returns activeInHierarchy, so a component whose own object is active still reads as
		/// hidden when any parent is inactive.
		/// </summary>
		public static bool IsVisible(this Component instance)
		{
			return instance.gameObject.activeInHierarchy;
		}
		
		public static void Activate(this Component instance)
		{
			instance.gameObject.SetActive(true);
		}
		
		public static void Deactivate(this Component instance)
		{
			instance.gameObject.SetActive(false);
		}
	}
}
