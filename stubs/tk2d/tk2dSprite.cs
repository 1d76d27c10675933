// Stand-in for 2D Toolkit (tk2d): sprites and sprite collections. Not the plugin's code: written
// from what the game calls. Missing art is a blank placeholder: a sprite name that a collection
// does not hold yet becomes a blank definition when it is asked for by name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	public Vector2[] uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 1f) };
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	private static readonly Dictionary<string, tk2dSpriteCollectionData> s_Named = new Dictionary<string, tk2dSpriteCollectionData>();
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>The collection of that name, a blank one the first time it is asked for.</summary>
	public static tk2dSpriteCollectionData Named(string collectionName)
	{
		tk2dSpriteCollectionData data;
		if (!s_Named.TryGetValue(collectionName, out data) || data == null)
		{
			data = new GameObject(collectionName).AddComponent<tk2dSpriteCollectionData>();
			s_Named[collectionName] = data;
		}
		return data;
	}

	public int FindSprite(string spriteName)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i].name == spriteName)
				return i;
		return -1;
	}

	public int GetSpriteIdByName(string spriteName)
	{
		int id = FindSprite(spriteName);
		if (id >= 0)
			return id;
		tk2dSpriteDefinition def = new tk2dSpriteDefinition();
		def.name = spriteName;
		List<tk2dSpriteDefinition> list = new List<tk2dSpriteDefinition>(spriteDefinitions);
		list.Add(def);
		spriteDefinitions = list.ToArray();
		return list.Count - 1;
	}
}

public class tk2dSpriteCollection : MonoBehaviour
{
	public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dBaseSprite : MonoBehaviour
{
	private tk2dSpriteCollectionData m_Collection;
	private int m_SpriteId;
	private bool m_FlippedX;
	public Color color = Color.white;

	public tk2dSpriteCollectionData Collection
	{
		get { return m_Collection ?? (m_Collection = tk2dSpriteCollectionData.Named("Default")); }
		set { m_Collection = value; }
	}

	public int spriteId
	{
		get { return m_SpriteId; }
		set { m_SpriteId = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (m_SpriteId < 0 || m_SpriteId >= Collection.spriteDefinitions.Length)
				Collection.GetSpriteIdByName("Blank");
			return Collection.spriteDefinitions[Mathf.Clamp(m_SpriteId, 0, Collection.spriteDefinitions.Length - 1)];
		}
	}

	public tk2dSpriteCollectionData GetSpriteCollection() { return Collection; }
	public int GetSpriteIdByName(string name) { return Collection.GetSpriteIdByName(name); }
	public bool CheckIfSpriteExistsByName(string name) { return Collection.FindSprite(name) >= 0; }

	/// <summary>Number of frames "prefix1".."prefixN" in the collection; a blank placeholder counts as one.</summary>
	public int GetFrameCount(string prefix)
	{
		int count = 0;
		while (CheckIfSpriteExistsByName(prefix + (count + 1)))
			count++;
		return Mathf.Max(count, 1);
	}

	public void SetRandomFrame(string prefix)
	{
		SetSprite(prefix + UnityEngine.Random.Range(1, GetFrameCount(prefix) + 1));
	}

	public bool SetSprite(string spriteName)
	{
		m_SpriteId = GetSpriteIdByName(spriteName);
		return true;
	}

	public void SetSprite(int newSpriteId) { m_SpriteId = newSpriteId; }

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		m_Collection = newCollection;
		m_SpriteId = newSpriteId;
	}

	public void FlipX(bool flip) { m_FlippedX = flip; }
	public bool IsFlippedX() { return m_FlippedX; }
}

public class tk2dSprite : tk2dBaseSprite
{
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(spriteCollection, spriteId);
		return sprite;
	}
}
