using UnityEngine;

/// <summary>
/// Builds the root of SceneSplashscreen as the scene file would: the tk2d camera, the prefab
/// manager and the Splashscreen with blank placeholder objects for the fields the scene sets. The
/// language and resolution boxes hold buttons whose targetObject and messageName name the
/// Splashscreen's handlers, as the scene's buttons do.
/// </summary>
public static class SplashScene
{
	public static Splashscreen Build()
	{
		GameObject root = new GameObject("SceneSplashscreen");
		// Inactive until every field is set, so Awake sees a loaded scene.
		root.SetActive(false);
		root.AddComponent<tk2dCamera>();

		Splashscreen splash = Child(root, "Splashscreen").AddComponent<Splashscreen>();
		splash.v_PrefabManager = Child(root, "PrefabManager").AddComponent<PrefabManager>();
		splash.v_Fading = Child(root, "Fading").AddComponent<tk2dSprite>();
		splash.v_Frame = Child(root, "Frame");
		splash.v_TextMesh_Version = Child(root, "Version").AddComponent<tk2dTextMesh>();
		splash.v_OptionsLanguage = Options(root, splash, "OptionsLanguage", "EventButtonLanguageOk", "EventCheckboxEnglish", "EventCheckboxGerman");
		splash.v_OptionsResolutionENG = Options(root, splash, "OptionsResolutionENG", "EventButtonResolutionOk", "EventCheckboxFullscreen", "EventCheckboxPixelPerfect");
		splash.v_OptionsResolutionGER = Options(root, splash, "OptionsResolutionGER", "EventButtonResolutionOk", "EventCheckboxFullscreen", "EventCheckboxPixelPerfect");

		root.SetActive(true);
		return splash;
	}

	/// <summary>The button of the box at index i (0 is OK, 1 and 2 the two checkboxes).</summary>
	public static tk2dButton Button(Container box, int i)
	{
		return box.v_Objects[i].GetComponent<tk2dButton>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A box: object 0 is the OK button, 1 and 2 are checkboxes with a sprite and a button.</summary>
	static Container Options(GameObject root, Splashscreen splash, string name, params string[] messages)
	{
		GameObject box = Child(root, name);
		Container container = box.AddComponent<Container>();
		container.v_Objects = new GameObject[messages.Length];
		for (int i = 0; i < messages.Length; i++)
		{
			GameObject item = Child(box, name + i);
			item.AddComponent<tk2dSprite>();
			tk2dButton button = item.AddComponent<tk2dButton>();
			button.targetObject = splash.gameObject;
			button.messageName = messages[i];
			container.v_Objects[i] = item;
		}
		return container;
	}
}
