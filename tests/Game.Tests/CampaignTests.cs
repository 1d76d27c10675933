/*
 * Drives the campaign through its screens by calling their button handlers directly, then checks
 * what each handler leaves in GameSession.CurrentSave and which level each scene change asks for.
 * Every test starts with a setup call from TestGame or TestScene; most then build a screen with
 * TestScene.Screen. TestScene.NextLevel runs an action and returns the name of the level it
 * requests, and RunUntil advances engine frames until a condition holds or a frame limit is
 * reached. Private screen fields are reached by name through TestScene.Field, so renaming them in
 * the screens breaks these tests.
 */
using System.Collections.Generic;
using Xunit;

public class CampaignTests
{
	[Fact]
	public void NewCampaignStartsWithPotionsTrinketsAndQuestGivers()
	{
		TestGame.Start();
		GameSession.StartNewCampaign(CampaignSave.eCampaigns.Campaign1);

		CampaignSave save = GameSession.CurrentSave;
		// A new Campaign1 save holds two potions, three trinket passives and one quest giver for
		// each NpcKind below COUNT, and no hero has been hired yet, so the party is not valid.
		Assert.Equal(2, save.Items.FindAll(i => i.itemType == eItemTypes.Potion).Count);
		Assert.Equal(3, save.Items.FindAll(i => i.passiveItem != null && i.passiveItem.GetPassiveType() == eItemPassiveTypes.Trinket).Count);
		Assert.Equal((int)NpcRegistry.NpcKind.COUNT, save.QuestGivers.Count);
		Assert.False(GameSession.HasValidParty());
	}

	[Fact]
	public void SpawnedHeroesCarryTheirStartingItems()
	{
		TestGame.Start();
		TestScene.Prefabs();
		TestScene.Party(HeroDatabase.eHeroesClasses.Alchemist, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Shapeshifter);

		// The assertions index the spawned heroes in the order their classes were passed to Party,
		// so index 0 is the Alchemist and index 2 the Shapeshifter.
		CharacterHero[] heroes = TestScene.SpawnParty();

		Assert.Equal(3, heroes.Length);
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Weapon_Sword, heroes[0].activeItems[0].GetItemActiveClass());
		Assert.Equal(2, heroes[0].skills.Length);
		// A freshly spawned hero must have a positive maximum health and must start at that
		// maximum.
		Assert.True(heroes[2].GetMaxHealth() > 0);
		Assert.Equal(heroes[2].GetMaxHealth(), heroes[2].GetHealth());
	}

	static Town Town()
	{
		// Each call builds a new Town screen, which is how the quest test shows a later visit to
		// town.
		return TestScene.Screen<Town>(eScenes.eSceneTown);
	}

	/// <summary>Talks to the NPC as its context button does.</summary>
	static void TalkTo(Town town, NPC npc)
	{
		((NPC[])TestScene.Field(town, "Pa_NPCs_Context"))[0] = npc;
		// The handler reads its NPC from slot 0 of the private Pa_NPCs_Context array, so the NPC
		// is written there first and the handler is then called without a click.
		town.EventButtonContextNPC1();
	}

	[Fact]
	public void AQuestIsAcceptedInTownAndTurnedInAfterTheBoss()
	{
		TestScene.NewParty();
		Town town = Town();
		CampaignSave save = GameSession.CurrentSave;
		Assert.Equal(NpcRegistry.BlacksmithPlace, save.Townsfolk[0].GetNpcData().Place);
		// Pl_NPCs_Talking is the town's private list of NPCs; the first one whose quest is
		// Available becomes the giver.
		List<NPC> npcs = (List<NPC>)TestScene.Field(town, "Pl_NPCs_Talking");
		NPC giver = npcs.Find(n => n.GetQuestStatus() == NPC.QuestStatus.Available);
		Assert.NotNull(giver);

		TalkTo(town, giver);
		town.EventButtonQuestAccept();
		// Accepting makes this giver the save's active giver in state TurnIn, adds exactly one
		// room to the save, and leaves no townsfolk with an Available quest.
		Assert.Same(giver.GetQuestGiver(), save.ActiveQuestGiver);
		Assert.Equal(NPC.QuestStatus.TurnIn, save.ActiveQuestGiver.GetNpcState());
		Assert.Single(save.Rooms);
		Assert.DoesNotContain(save.Townsfolk, q => q.GetNpcState() == NPC.QuestStatus.Available);

		// back from the dungeon with the boss beaten: the quest giver waits at the street's start
		save.ActiveQuestGiver.MarkPending();
		save.Townsfolk = null;
		// The expected count is the current item count plus every reward of the active quest, so
		// the turn-in must add all the rewards and nothing else.
		int items = save.Items.Count + save.ActiveQuestGiver.GetQuestData().Rewards.Count;
		town = Town();
		Assert.True(town.v_Talkbox.HasLines());
		// Reading the talk to its end completes the turn-in. No giver is active afterwards, the
		// giver's NpcType has joined save.Npcs and its state is Unavailable. With a single room,
		// the final battle still cannot start.
		ReadTalkToTheEnd(town.v_Talkbox);
		Assert.Null(save.ActiveQuestGiver);
		Assert.Contains(giver.GetQuestGiver().NpcType, save.Npcs);
		Assert.Equal(NPC.QuestStatus.Unavailable, giver.GetQuestGiver().GetNpcState());
		Assert.Equal(items, save.Items.Count);
		Assert.False(GameSession.CanStartFinalBattle());

		// the townsman rose a rank; the next visit gives him his next quest's lines
		Assert.Equal(2, giver.GetQuestGiver().GetNpcIndex());
		save.Townsfolk = null;
		Town();
		Assert.NotEmpty(giver.GetQuestGiver().GetDialogueLines());
	}

	[Fact]
	public void TheInventoryOpenedInTownLeadsBackToTown()
	{
		TestScene.NewParty();
		Town town = Town();
		// The inventory opened from town shows its Town button and hides its room-overview button,
		// and that Town button leads back to SceneTown.
		Assert.Equal("SceneInventory", TestScene.NextLevel(town.EventButtonInventory));

		Inventory inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		Assert.True(inventory.v_ButtonTown.gameObject.activeSelf);
		Assert.False(inventory.v_ButtonRoomOverview.gameObject.activeSelf);
		Assert.Equal("SceneTown", TestScene.NextLevel(inventory.EventButtonTown));
	}

	[Fact]
	public void TheFinalBattleWaitsForEightQuestsAndNoBossAbroad()
	{
		TestScene.InDungeon();
		CampaignSave save = GameSession.CurrentSave;
		QuestGiver boss = save.ActiveQuestGiver;
		// Seven copies of the first room make eight rooms, yet the final battle stays closed while
		// the boss's giver is still active.
		for (int i = 1; i < 8; i++)
			save.Rooms.Add(save.Rooms[0]);
		Assert.False(GameSession.CanStartFinalBattle());

		// With the active giver pending, eight rooms are enough; the battle stays open after
		// CompleteDungeon and closes again once the rooms drop to seven.
		boss.MarkPending();
		Assert.True(GameSession.CanStartFinalBattle());
		GameSession.CompleteDungeon();
		Assert.True(GameSession.CanStartFinalBattle());

		save.Rooms.RemoveAt(0);
		Assert.False(GameSession.CanStartFinalBattle());
	}

	[Fact]
	public void TheRoomOverviewLeadsIntoABattleOrATreasureRoom()
	{
		TestScene.InDungeon();
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Room8;
		GameSession.GenerateTreasure(true);
		// Room8 is set both before and after GenerateTreasure, so the overview below is reached at
		// the eighth room.
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Room8;
		Inventory inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		inventory.EventButtonGo();
		// Go on the inventory shows the room-overview popup rather than loading a level.
		Assert.True(inventory.v_Popup_RoomOverview.IsVisible());
		// no treasure room from the eighth room on
		Assert.Equal("SceneBattle", TestScene.NextLevel(inventory.EventButtonRoomOverviewEnterRoom));

		// before it, a room is now and then a treasure room, while treasure is left
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Room1;
		HashSet<string> rooms = new HashSet<string>();
		// The room choice is random, so up to 60 attempts are made, stopping as soon as both a
		// battle and a treasure room have been seen; each attempt enters from a newly built temple
		// screen.
		for (int i = 0; i < 60 && rooms.Count < 2; i++)
		{
			ScreenBase screen = TestScene.Screen<Temple>(eScenes.eSceneTemple);
			rooms.Add(TestScene.NextLevel(() => GameSession.EnterRoom(screen)));
		}
		Assert.Equal(new HashSet<string> { "SceneBattle", "SceneRoomTreasure" }, rooms);
	}

	[Fact]
	public void AfterTheBossRoomTheDungeonIsDoneAndThePartyGoesOnTheRoad()
	{
		TestScene.InDungeon();
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Boss;
		Inventory inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		// At Boss difficulty, advancing returns to the inventory, sets the active giver to
		// InProgress and moves the difficulty to COUNT, after which Go leads to the overland map.
		Assert.Equal("SceneInventory", TestScene.NextLevel(GameSession.AdvanceDungeonStep));
		Assert.Equal(NPC.QuestStatus.InProgress, GameSession.CurrentSave.ActiveQuestGiver.GetNpcState());
		Assert.Equal(Difficulty.COUNT, GameSession.CurrentSave.CurrentDifficulty);

		inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		Assert.Equal("SceneOverland", TestScene.NextLevel(inventory.EventButtonGo));
	}

	[Fact]
	public void ASavedRunContinuesWithTheSameCampaignSceneAndRandomState()
	{
		TestScene.InDungeon();
		// The inventory screen is built before saving, and GetCurrentScene must report it after
		// loading.
		Inventory inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		CampaignSave save = GameSession.CurrentSave;
		save.AddGold(123);
		SaveManager.SaveStats();
		Assert.True(SaveManager.HasStatsFiles());
		// This roll is taken after saving and must come out the same after loading, so the random
		// state is saved and restored together with the campaign.
		int roll = RandomUtil.RandomIntInRange(0, 1000000);

		Assert.True(SaveManager.LoadAll());
		SaveManager.OpenCollectionReader();
		SaveManager.CloseReader();
		CampaignSave loaded = GameSession.CurrentSave;
		// LoadAll must replace the session's save with a new object that holds the same campaign,
		// gold, difficulty, active giver and hero nicknames.
		Assert.NotSame(save, loaded);
		Assert.Equal(eScenes.eSceneInventory, SaveManager.GetCurrentScene());
		Assert.Equal(save.CurrentCampaign, loaded.CurrentCampaign);
		Assert.Equal(save.GetGold(), loaded.GetGold());
		Assert.Equal(save.CurrentDifficulty, loaded.CurrentDifficulty);
		Assert.Equal(save.ActiveQuestGiver.NpcType, loaded.ActiveQuestGiver.NpcType);
		Assert.Equal(save.Heroes.ConvertAll(h => h.GetNickname()), loaded.Heroes.ConvertAll(h => h.GetNickname()));
		Assert.Equal(roll, RandomUtil.RandomIntInRange(0, 1000000));

		SaveManager.DeleteStatsFiles();
		Assert.False(SaveManager.HasStatsFiles());
	}

	[Fact]
	public void ASceneChangeFadesOutBeforeTheNextLevelLoads()
	{
		TestScene.NewParty();
		Temple temple = TestScene.Screen<Temple>(eScenes.eSceneTemple);
		string level = null;
		// LevelLoader is replaced so that it records the requested level name instead of loading a
		// level.
		UnityEngine.Engine.LevelLoader = l => level = l;
		temple.ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0f);
		// ChangeScene clears ScreenBase.Current at once, yet no level is requested after one
		// frame: the load waits for the fade, even with the last argument at 0f.
		Assert.Null(ScreenBase.Current);
		UnityEngine.Engine.RunFrame();
		Assert.Null(level);
		Assert.True(TestScene.RunUntil(() => level != null));
		Assert.Equal("SceneTown", level);
		Assert.Equal(eScenes.eSceneTown, ScreenBase.CurrentScene);
	}

	[Fact]
	public void ThePartyWalksUpTheStreetAndEntersTheDoorBeforeIt()
	{
		TestScene.NewParty();
		// tavern, casino, temple and library doors; the temple's is reached where a new party stops
		float[] doors = { -300f, -150f, 10f, 220f };
		// Each call builds a new town with four placeholder-filled Door widgets at these x
		// positions, replacing v_Doors before the screen starts.
		System.Func<Town> street = () => TestScene.Screen<Town>(eScenes.eSceneTown, t =>
		{
			t.v_Doors = new Door[doors.Length];
			for (int k = 0; k < doors.Length; k++)
			{
				UnityEngine.GameObject door = TestScene.Widget(t.gameObject, "Door" + k);
				door.transform.localPosition = new UnityEngine.Vector3(doors[k], 0f, 0f);
				Placeholders.Fill(t.v_Doors[k] = door.AddComponent<Door>());
			}
		});
		Town town = street();
		// The street must scroll to 390 within 1000 frames; two further frames are then run before
		// the context button's text is checked for the temple.
		Assert.True(TestScene.RunUntil(() => global::Town.ScrollPosition == 390f, 1000));
		TestScene.RunUntil(() => false, 2);
		Assert.Equal("Town_Building_Temple", town.v_Button_Context_Building.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().text);

		Assert.Equal("SceneTemple", TestScene.NextLevel(town.EventButtonContextBuilding));
		// Entering through the context button marks door 2, the temple's, as open.
		Assert.True(town.v_Doors[2].IsOpen());

		// leaving the temple, the party stands before its door again
		Assert.Equal("SceneTown", TestScene.NextLevel(TestScene.Screen<Temple>(eScenes.eSceneTemple).EventButtonDecisionLeave));
		street();
		// The town rebuilt after leaving the temple is at 390 straight away, with no frames run.
		Assert.Equal(390f, global::Town.ScrollPosition);
	}

	/// <summary>Reads a talk line by line to its end, as the player clicks on.</summary>
	static void ReadTalkToTheEnd(Talkbox talk)
	{
		// At most 20 lines are read; before each advance, frames run until the current line has
		// finished typing.
		for (int i = 0; i < 20 && talk.HasLines(); i++)
		{
			TestScene.RunUntil(() => talk.v_TalkingText.IsFinished());
			talk.EventTalkAdvance();
		}
	}

	[Fact]
	public void AfterATalkTheTempleAndTheLibraryAreLeftForTheTown()
	{
		TestScene.NewParty();
		Temple temple = TestScene.Screen<Temple>(eScenes.eSceneTemple);
		temple.EventButtonDecisionTalk();
		Assert.True(temple.v_Talkbox.HasLines());
		ReadTalkToTheEnd(temple.v_Talkbox);
		// After the talk, the decision container is active again, so Leave is available.
		Assert.True(temple.v_Container_InterfaceDecision.activeSelf);
		Assert.Equal("SceneTown", TestScene.NextLevel(temple.EventButtonDecisionLeave));

		Library library = TestScene.Screen<Library>(eScenes.eSceneLibrary);
		library.EventButtonDecisionTalk();
		Assert.True(library.v_Talkbox.HasLines());
		ReadTalkToTheEnd(library.v_Talkbox);
		Assert.True(library.v_Container_InterfaceDecision.activeSelf);
		Assert.Equal("SceneTown", TestScene.NextLevel(library.EventButtonDecisionLeave));
		// the town puts the party before the library's door
		Assert.Equal(global::Town.BuildingType.Library, global::Town.PendingBuilding);
	}
}
