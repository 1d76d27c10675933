/*
 * Plays the overland trip after a quest is accepted. A hand-built road screen is stepped until it
 * stops at an event, and the dialogue is answered through the talkbox as its buttons would be. The
 * tests check which events the trip picks, that one answer loots and the other loads a battle with
 * the event's monsters, and that after the last event the trip arrives at the dungeon, or returns
 * to town once the boss is beaten. Level loads are caught through Engine.LevelLoader.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The road between town and a dungeon: three events, each a dialogue whose answer gives loot or a
/// fight, then the arrival.
/// </summary>
public class OverlandTests
{
	/// <summary>A quest accepted in town; the party sets out for its dungeon.</summary>
	static void QuestAccepted()
	{
		// The Ranger's quest is started and the dungeon is then entered with that quest giver, as
		// the road expects an active quest.
		TestScene.NewParty();
		QuestGiver giver = GameSession.FindNpcById(NpcRegistry.NpcKind.Ranger);
		giver.TryStartQuest();
		GameSession.StartDungeon(giver);
	}

	static Overland Road()
	{
		// a bird in the sky flies with its animation and its move; the scene starts it before the screen
		GameObject bird = new GameObject("Decoy");
		bird.AddComponent<tk2dSprite>().Collection = tk2dSpriteCollectionData.Named("Overland");
		bird.GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("SkyBird_1");
		Placeholders.Fill(bird.AddComponent<Animation2D>());
		bird.AddComponent<BehaviorMove>();
		Decoy decoy = bird.AddComponent<Decoy>();
		return TestScene.Screen<Overland>(eScenes.eSceneOverland, o =>
		{
			o.v_Prefab_OverlandEvent = TestScene.Widget(o.gameObject, "Event");
			Placeholders.Fill(o.v_Prefab_OverlandEvent.AddComponent<OverlandEvent>());
			o.v_Prefab_OverlandDeco = TestScene.Widget(o.gameObject, "Deco");
			Placeholders.Fill(o.v_Prefab_OverlandDeco.AddComponent<OverlandDeco>());
			o.v_Prefab_OverlandNode = TestScene.Widget(o.gameObject, "Node");
			o.v_ScrollingBackgrounds = new CloudLayer[5];
			o.v_Decoys = new[] { decoy };
			o.v_Atlas = TestScene.Child(o.gameObject, "Atlas").AddComponent<tk2dSpriteCollection>();
			o.v_Atlas.spriteCollection = tk2dSpriteCollectionData.Named("Overland");
			o.v_Atlas.spriteCollection.GetSpriteIdByName("Floor_Grass_1");
		});
	}

	static string Mode(Overland road)
	{
		return TestScene.Field(road, "e_Mode").ToString();
	}

	/// <summary>Reads the event's text and picks the answer as its option button does.</summary>
	static void Answer(Overland road, int option)
	{
		Talkbox talk = road.v_Talkbox;
		// Advances at most 10 times until the wanted option button is active, and each advance
		// waits for the current text to finish.
		for (int i = 0; i < 10 && !talk.v_ButtonsOptions[option].gameObject.activeSelf; i++)
		{
			TestScene.RunUntil(() => talk.v_TalkingText.IsFinished());
			talk.EventTalkAdvance();
		}
		// The handler receives only the button, so the button is named after its index before the
		// call.
		talk.v_ButtonsOptions[option].name = "Option_" + option;
		talk.EventButtonOption(talk.v_ButtonsOptions[option]);
		// Drains the answer's remaining lines, at most 10, so the answer's outcome can take
		// effect.
		for (int i = 0; i < 10 && talk.HasLines(); i++)
		{
			TestScene.RunUntil(() => talk.v_TalkingText.IsFinished());
			talk.EventTalkAdvance();
		}
	}

	[Fact]
	public void TheRoadHasThreeUnseenEventsAndTheFirstAnswerFindsLoot()
	{
		QuestAccepted();
		List<EventCatalog.eEvents> seen = new List<EventCatalog.eEvents>();
		// Event values 0 to 78 are marked seen. The three appended for the trip, at indices 79 to
		// 81, must then be exactly the values 79, 80 and 81, and sorting removes the order in
		// which they were drawn.
		for (int i = 0; i < 79; i++)
			seen.Add((EventCatalog.eEvents)i);
		GameSession.CurrentSave.Events.AddRange(seen);
		Overland road = Road();

		List<EventCatalog.eEvents> trip = GameSession.CurrentSave.Events.GetRange(79, 3);
		// the three not seen before
		trip.Sort();
		Assert.Equal(new[] { (EventCatalog.eEvents)79, (EventCatalog.eEvents)80, (EventCatalog.eEvents)81 }, trip);
		// Up to 5000 frames for the party to walk to the first event.
		Assert.True(TestScene.RunUntil(() => Mode(road) == "Stopped", 5000));
		Assert.Equal(Overland.EventProgress.FirstEvent, GameSession.CurrentSave.Area);

		int gold = GameSession.CurrentSave.GetGold();
		Answer(road, 0);
		Assert.Equal(Overland.EventProgress.SecondEvent, GameSession.CurrentSave.Area);
		Assert.Equal("Looting", Mode(road));
		Assert.True(GameSession.CurrentSave.GetGold() > gold);
	}

	[Fact]
	public void TheSecondAnswerStartsABattleWithTheEventsMonsters()
	{
		QuestAccepted();
		Overland road = Road();
		Assert.True(TestScene.RunUntil(() => Mode(road) == "Stopped", 5000));
		string level = null;
		Engine.LevelLoader = l => level = l;

		// The second answer loads the battle scene with the bee swarm first. The pending battle
		// also becomes the current scene info, at the encounter stage.
		Answer(road, 1);
		Assert.True(TestScene.RunUntil(() => level != null));
		Assert.Equal("SceneBattle", level);
		Assert.Equal(MonsterDatabase.MonsterId.Overland_BeeSwarm, Overland.PendingBattle.Members[0]);
		Assert.Equal(GameStage.Encounter, GameSession.GetCurrentStage());
		Assert.Same(Overland.PendingBattle, GameSession.GetCurrentSceneInfo());
	}

	[Fact]
	public void AfterTheThirdEventThePartyArrives()
	{
		QuestAccepted();
		// the trip's three events are behind the party
		GameSession.CurrentSave.Events.AddRange(new[] { EventCatalog.eEvents.DogA, EventCatalog.eEvents.ShroomA, EventCatalog.eEvents.WellA });
		// With the trip's events marked seen and the area at the fourth event, the road arrives at
		// once. It loads the inventory at Room1 difficulty with a full roll of treasures.
		GameSession.CurrentSave.Area = Overland.EventProgress.FourthEvent;
		string level = null;
		Engine.LevelLoader = l => level = l;
		Overland road = Road();
		Assert.True(TestScene.RunUntil(() => level != null, 10000));
		Assert.Equal("SceneInventory", level);
		Assert.Equal(Difficulty.Room1, GameSession.CurrentSave.CurrentDifficulty);
		Assert.Equal(GameSession.TreasureRollCount, GameSession.CurrentSave.Treasures.Count);

		// with the boss beaten the road leads back to town
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.COUNT;
		GameSession.CurrentSave.ActiveQuestGiver.MarkPending();
		GameSession.CurrentSave.Area = Overland.EventProgress.FourthEvent;
		level = null;
		road = Road();
		Assert.True(TestScene.RunUntil(() => level != null, 10000));
		Assert.Equal("SceneTown", level);
	}
}
