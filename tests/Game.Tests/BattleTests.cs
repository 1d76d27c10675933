using System.Collections.Generic;
using Xunit;

public class BattleTests
{
	/// <summary>A party in the first room of the goblin outpost.</summary>
	static void InDungeon()
	{
		TestGame.Start();
		TestScene.Party(HeroDatabase.eHeroesClasses.Barbarian, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Priest);
		QuestGiver giver = GameSession.FindNpcById(NpcRegistry.NpcKind.Ranger);
		Assert.True(giver.TryStartQuest());
		giver.SetQuestDungeon(DungeonRegistry.eDungeons.GoblinOutpost);
		GameSession.StartDungeon(giver);
		GameSession.CurrentSave.CurrentDifficulty = Difficulty.Room1;
	}

	static BattleLogic Battle()
	{
		return TestScene.Screen<BattleLogic>(eScenes.eSceneBattle, logic =>
		{
			Placeholders.Fill(logic.v_Action = TestScene.Child(logic.gameObject, "Action").AddComponent<Action>());
			logic.v_BattleGUI = TestScene.Child(logic.gameObject, "BattleGUI").AddComponent<BattleGUI>();
			logic.v_BattleGUI.v_BattleLogic = logic;
			logic.v_BattleGUI.v_HeroX = new float[] { 60f, 90f, 120f };
			logic.v_BattleGUI.v_HeroXBeforeIntro = new float[] { 0f, 30f, 60f };
			logic.v_BattleGUI.v_Prefab_Marker = TestScene.Widget(logic.gameObject, "Marker");
			logic.v_BattleGUI.v_Prefab_Marker.AddComponent<Animation2DSync>();
			Placeholders.Fill(logic.v_BattleGUI);
		});
	}

	[Fact]
	public void BattleStartsWithTheRoomsEnemiesAndGivesTheHeroesTheTurn()
	{
		InDungeon();
		BattleLogic battle = Battle();

		EnemyGroup room = GameSession.GetCurrentSceneInfo();
		Assert.Equal(room.Members[0], battle.EnemySlots[0].Kind);
		Assert.Equal(3, battle.GetEnemies().Count);
		Assert.True(TestScene.RunUntil(() => battle.GetState() == BattleGUI.BattleState.SelectHand));
	}
}
