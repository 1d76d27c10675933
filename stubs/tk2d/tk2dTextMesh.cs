// Stand-in for 2D Toolkit (tk2d): text meshes. Not the plugin's code: written from what the game
// calls (its copy of tk2d adds SetText, SetColor, shadows and a visible-character count). Text is
// kept as data; nothing is rendered.
using System.Reflection;
using UnityEngine;

public static class SHADOW_MODE
{
	public const int SHADOW_MODE_NONE = 0;
	public const int SHADOW_MODE_XY = 2;
}

public class tk2dTextMesh : MonoBehaviour
{
	public static class ShadowMode
	{
		public const int NONE = 0;
		public const int BOTTOM_RIGHT = 1;
	}

	/// <summary>Glyph size used to measure strings (a fixed-width placeholder font).</summary>
	public const float CharWidth = 6f;

	public static bool pShadowUpdateLocked;
	public string text = "";
	public Color color = Color.white;
	public int _shadowMode;
	/// <summary>The game's ShadowTextMesh attached to this text (a game type, hence object here).</summary>
	public object pShadow;
	public int pVisibleCharCount { get; set; }

	public void Commit()
	{
		if (pShadow != null && !pShadowUpdateLocked)
		{
			MethodInfo update = pShadow.GetType().GetMethod("Update");
			if (update != null)
				update.Invoke(pShadow, null);
		}
	}

	public void SetText(string s)
	{
		text = s;
		Commit();
	}

	public void SetColor(Color c)
	{
		color = c;
		Commit();
	}

	public Vector2 GetMeshDimensionsForString(string str)
	{
		return new Vector2(str.Length * CharWidth, CharWidth * 2f);
	}
}
