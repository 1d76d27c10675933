using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The few scene objects and prefabs the game reads, as blank placeholders with the components and
/// children the code looks up: a scene would set them in the editor.
/// </summary>
public static class TestScene
{
	/// <summary>The camera and a PrefabManager holding every prefab; returns the manager.</summary>
	public static PrefabManager Prefabs()
	{
		new GameObject("Camera").AddComponent<tk2dCamera>();
		GameObject library = new GameObject("Prefabs");
		library.SetActive(false);
		PrefabManager prefabs = Child(library, "PrefabManager").AddComponent<PrefabManager>();
		prefabs.v_Prefab_Hero = Hero(library);
		prefabs.v_Prefab_Enemy = Enemy(library);
		prefabs.v_Prefab_ItemActive = Item(library, "ItemActive", "Sprite1", "Sprite2", "Sprite3", "IndicatorMagical", "IndicatorIcons");
		prefabs.v_Prefab_ItemActiveSkill = Item(library, "ItemActiveSkill", "Sprite3", "Cooldown", "Cover", "Selector");
		prefabs.v_Prefab_ItemPassive = Item(library, "ItemPassive", "Sprite", "IndicatorIcons");
		prefabs.v_Prefab_ItemPassive.AddComponent<ItemPassive>();
		prefabs.v_Prefab_ItemPotion = Item(library, "ItemPotion", "Sprite", "IndicatorCount");
		prefabs.v_Prefab_ItemPotion.AddComponent<ItemPotion>();
		prefabs.v_Prefab_Effect = Widget(library, "Effect");
		Placeholders.Fill(prefabs.v_Prefab_Effect.AddComponent<PixelEffect>());
		GameObject audio = Child(library, "AudioControl");
		Placeholders.Fill(audio.AddComponent<AudioControl>());
		prefabs.v_Prefab_AudioControl = audio;
		prefabs.v_Prefab_Fading = Widget(library, "Fading");
		prefabs.v_Prefab_Fading.AddComponent<Fading>();
		prefabs.v_Prefab_ControllerCursor = Child(library, "ControllerCursor");
		Placeholders.Fill(prefabs.v_Prefab_ControllerCursor.AddComponent<DynamicFrame>());
		prefabs.v_Prefab_NPC = Widget(library, "NPC");
		prefabs.v_Prefab_NPC.AddComponent<BehaviorMove>();
		Placeholders.Fill(prefabs.v_Prefab_NPC.AddComponent<NPC>());
		prefabs.v_Prefab_Shadow = Widget(library, "Shadow");
		prefabs.v_Prefab_Shadow.AddComponent<Shadow>();
		PrefabManager.pPrefabManagerGlobalInstance = prefabs;
		return prefabs;
	}

	/// <summary>A child object carrying a sprite, a text mesh and a button, as UI parts do.</summary>
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static GameObject Widget(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<tk2dTextMesh>();
		go.AddComponent<tk2dButton>();
		GameObject text = Child(go, "TextMesh");
		text.AddComponent<tk2dTextMesh>();
		return go;
	}

	static GameObject Item(GameObject library, string name, params string[] children)
	{
		GameObject item = Child(library, name);
		foreach (string child in children)
			Widget(item, child);
		// the button an item is picked with sits directly under the item
		Widget(item, "Button");
		return item;
	}

	static DamageAnimation Flash(GameObject character)
	{
		// the shadow the death animation hides
		Widget(character, Shadow.AnimatedShadowName);
		GameObject flash = Child(character, "DamageFlash");
		DamageAnimation animation = flash.AddComponent<DamageAnimation>();
		animation.v_Container = Child(flash, "Container").transform;
		animation.v_TextDamageNumber = Child(flash, "Number").AddComponent<tk2dTextMesh>();
		animation.v_TextDamageInfo = Child(flash, "Info").AddComponent<tk2dTextMesh>();
		return animation;
	}

	static GameObject Hero(GameObject library)
	{
		GameObject hero = Child(library, "Hero");
		hero.AddComponent<tk2dSprite>();
		hero.AddComponent<Animation2DSync>();
		hero.AddComponent<BehaviorMove>();
		CharacterHero character = hero.AddComponent<CharacterHero>();
		Widget(hero, "Selector");
		character.DamageFlash = Flash(hero);
		GameObject bubble = Child(hero, "SpeechBubble");
		bubble.AddComponent<tk2dSprite>();
		SpeechBubble speech = bubble.AddComponent<SpeechBubble>();
		speech.v_TextMeshs = new tk2dTextMesh[] { Child(bubble, "Line1").AddComponent<tk2dTextMesh>(), Child(bubble, "Line2").AddComponent<tk2dTextMesh>() };
		GameObject typing = Child(bubble, "Typing");
		typing.AddComponent<tk2dTextMesh>();
		speech.v_TextAnimation = typing.AddComponent<TextAnimation>();
		character.v_SpeechBubble = speech;
		return hero;
	}

	static GameObject Enemy(GameObject library)
	{
		GameObject enemy = Child(library, "Enemy");
		enemy.AddComponent<tk2dSprite>();
		enemy.AddComponent<Animation2DSync>();
		CharacterEnemy character = enemy.AddComponent<CharacterEnemy>();
		character.DamageFlash = Flash(enemy);
		return enemy;
	}

	/// <summary>
	/// The root of a scene: the screen with its SceneInitializer and camera, every inspector field a
	/// blank placeholder, then a first frame (Awake, Start, BuildScreen). Set fields that need more
	/// in prepare, which runs before the placeholders.
	/// </summary>
	public static T Screen<T>(eScenes scene, System.Action<T> prepare = null) where T : ScreenBase
	{
		PrefabManager prefabs = Prefabs();
		GameObject root = new GameObject(scene.ToString());
		root.SetActive(false);
		root.AddComponent<Camera>();
		Placeholders.Fill(root.AddComponent<SceneInitializer>());
		T screen = root.AddComponent<T>();
		screen.v_PrefabManager = prefabs;
		if (prepare != null)
			prepare(screen);
		Placeholders.Fill(screen);
		// the tiled sky is optional; a blank placeholder has no child sprite to tile
		screen.v_SkyTiled = null;
		ScreenBase.CurrentScene = scene;
		root.transform.parent = tk2dCamera.inst.transform;
		root.SetActive(true);
		Engine.RunFrame();
		return screen;
	}

	/// <summary>
	/// Makes the change, then runs frames until a level is asked for (a step, where given, acts
	/// instead of a frame while it returns true); that level's name, or null.
	/// </summary>
	public static string NextLevel(System.Action change, System.Func<bool> step = null)
	{
		string level = null;
		Engine.LevelLoader = l => level = l;
		change();
		for (int i = 0; i < 5000 && level == null; i++)
			if (step == null || !step())
				Engine.RunFrame();
		return level;
	}

	/// <summary>Runs frames until the condition holds; false when it never did.</summary>
	public static bool RunUntil(System.Func<bool> condition, int frames = 2000)
	{
		for (int i = 0; i < frames; i++)
		{
			if (condition())
				return true;
			Engine.RunFrame();
		}
		return condition();
	}

	/// <summary>A new campaign with three heroes of the given classes, built as the tavern builds them.</summary>
	public static void Party(params HeroDatabase.eHeroesClasses[] classes)
	{
		GameSession.StartNewCampaign(CampaignSave.eCampaigns.Campaign1);
		foreach (HeroDatabase.eHeroesClasses c in classes)
			GameSession.CurrentSave.Heroes.Add(GameSession.BuildHero(GameSession.CreateHeroTemplate(c)));
		GameBalance.RecalculateDamage();
	}

	/// <summary>A fresh game and a new campaign with a barbarian, a rogue and a priest.</summary>
	public static void NewParty()
	{
		TestGame.Start();
		Party(HeroDatabase.eHeroesClasses.Barbarian, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Priest);
	}

	/// <summary>A party in the first room of the goblin outpost.</summary>
	public static void InDungeon()
	{
		NewParty();
		QuestGiver giver = GameSession.FindNpcById(NpcRegistry.NpcKind.Ranger);
		giver.TryStartQuest();
		giver.SetQuestDungeon(DungeonRegistry.eDungeons.GoblinOutpost);
		GameSession.StartDungeon(giver);
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Room1;
	}

	public static CharacterHero[] SpawnParty()
	{
		CharacterHero[] heroes = null;
		GameSession.SpawnPartyHeroes(ref heroes, true);
		return heroes;
	}

	/// <summary>A private field of a screen or part, as the scene would show it.</summary>
	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}
}
