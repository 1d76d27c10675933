// Stand-in for the Unity engine's rendering and audio types: plain data, nothing is drawn or played.
// Not Unity's code: written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public FilterMode filterMode;
	}

	public enum FilterMode { Point, Bilinear }

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Texture
	{
		private readonly Color[] m_Pixels;
		private readonly int m_Width;
		private readonly int m_Height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		/// <summary>Coordinates outside the texture repeat, as with the engine's default wrap mode.</summary>
		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[(y % m_Height) * m_Width + (x % m_Width)] = color;
		}
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material() { }

		/// <summary>A copy of the source's properties.</summary>
		public Material(Material source) { m_Properties = new Dictionary<string, object>(source.m_Properties); }

		public Texture GetTexture(string propertyName)
		{
			object t;
			return m_Properties.TryGetValue(propertyName, out t) ? t as Texture : null;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
	}

	/// <summary>A blank placeholder renderer: its material is kept, its bounds follow the object's scale.</summary>
	public class Renderer : Component
	{
		private Material m_Material;

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds();
				b.center = transform.position;
				b.size = transform.lossyScale;
				return b;
			}
		}
	}

	public class MeshFilter : Component { }

	public class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public void Play() { m_Playing = clip != null; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
