using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Fills the inspector fields a scene would set (the game names them v_* or in PascalCase) with blank placeholder
/// objects: every null one holding an engine object, or an array of them, gets a child object
/// carrying a sprite, a text mesh, a button and the field's own component type, filled the same way
/// in turn. Lists of engine objects start empty.
/// </summary>
public static class Placeholders
{
	public static int ArrayLength = 10;

	public static void Fill(Component target, int depth = 5)
	{
		if (depth <= 0)
			return;
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type type = field.FieldType;
			object value = field.GetValue(target);
			bool inspector = char.IsUpper(field.Name[0]) || (field.Name.Length > 1 && field.Name[0] == 'v' && (field.Name[1] == '_' || char.IsUpper(field.Name[1])));
			if (inspector && type.IsArray && Unity(type.GetElementType()))
			{
				// an array sized beforehand keeps its size
				Array array = value != null && ((Array)value).Length > 0 ? (Array)value : Array.CreateInstance(type.GetElementType(), ArrayLength);
				for (int i = 0; i < array.Length; i++)
					if (array.GetValue(i) == null)
						array.SetValue(Make(target, field.Name + i, type.GetElementType(), depth), i);
				field.SetValue(target, array);
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Unity(type.GetGenericArguments()[0]))
			{
				if (value == null)
					field.SetValue(target, Activator.CreateInstance(type));
			}
			else if (inspector && Unity(type) && (value == null || !(UnityEngine.Object)value))
			{
				object made = Make(target, field.Name, type, depth);
				if (made != null)
					field.SetValue(target, made);
			}
		}
	}

	static bool Unity(Type type)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(type);
	}

	static object Make(Component owner, string name, Type type, int depth)
	{
		if (type == typeof(Material))
			return new Material();
		if (type == typeof(Texture2D) || type == typeof(AudioClip))
			return null;
		if (type.IsAbstract)
			return null;
		GameObject go = TestScene.Widget(owner.gameObject, name);
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform))
			return go.transform;
		// a popup keeps its content in a Container beside it
		if (typeof(Popup).IsAssignableFrom(type))
			Fill(go.AddComponent<Container>(), depth - 1);
		// an animation names its frames after its sprite's first one
		if (typeof(Animation2D).IsAssignableFrom(type))
			go.GetComponent<tk2dSprite>().SetSprite(name + "_1");
		Component component = go.GetComponent(type) ?? go.AddComponent(type);
		if (!(component is tk2dSprite || component is tk2dTextMesh || component is tk2dButton))
			Fill(component, depth - 1);
		return component;
	}
}
