using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class CampaignTests
{
	[Fact]
	public void NewCampaignStartsWithPotionsTrinketsAndQuestGivers()
	{
		TestGame.Start();
		GameSession.StartNewCampaign(CampaignSave.eCampaigns.Campaign1);

		CampaignSave save = GameSession.CurrentSave;
		Assert.Equal(2, save.Items.FindAll(i => i.itemType == eItemTypes.Potion).Count);
		Assert.Equal(3, save.Items.FindAll(i => i.passiveItem != null && i.passiveItem.GetPassiveType() == eItemPassiveTypes.Trinket).Count);
		Assert.Equal((int)NpcRegistry.NpcKind.COUNT, save.Enemies.Count);
		Assert.False(GameSession.HasValidParty());
	}

	[Fact]
	public void SpawnedHeroesCarryTheirStartingItems()
	{
		TestGame.Start();
		TestScene.Prefabs();
		TestScene.Party(HeroDatabase.eHeroesClasses.Alchemist, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Shapeshifter);

		CharacterHero[] heroes = TestScene.SpawnParty();

		Assert.Equal(3, heroes.Length);
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Weapon_Sword, heroes[0].activeItems[0].GetItemActiveClass());
		Assert.Equal(2, heroes[0].skills.Length);
		Assert.True(heroes[2].GetMaxHealth() > 0);
		Assert.Equal(heroes[2].GetMaxHealth(), heroes[2].GetHealth());
	}

	static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static Town Town()
	{
		return TestScene.Screen<Town>(eScenes.eSceneTown);
	}

	/// <summary>Talks to the NPC as its context button does, and reads the talk to its end.</summary>
	static void TalkTo(Town town, NPC npc)
	{
		((NPC[])Field(town, "Pa_NPCs_Context"))[0] = npc;
		town.EventButtonContextNPC1();
	}

	static void ReadToTheEnd(Town town)
	{
		for (int i = 0; i < 20 && town.v_Talkbox.HasLines(); i++)
		{
			TestScene.RunUntil(() => town.v_Talkbox.v_TalkingText.IsFinished());
			town.v_Talkbox.EventTalkAdvance();
		}
	}

	[Fact]
	public void AQuestIsAcceptedInTownAndTurnedInAfterTheBoss()
	{
		TestGame.Start();
		TestScene.Party(HeroDatabase.eHeroesClasses.Barbarian, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Priest);
		Town town = Town();
		CampaignSave save = GameSession.CurrentSave;
		Assert.Equal(NpcRegistry.BlacksmithPlace, save.Reinforcements[0].GetNpcData().Place);
		List<NPC> npcs = (List<NPC>)Field(town, "Pl_NPCs_Talking");
		NPC giver = npcs.Find(n => n.GetQuestStatus() == NPC.QuestStatus.Available);
		Assert.NotNull(giver);

		TalkTo(town, giver);
		town.EventButtonQuestAccept();
		Assert.Same(giver.GetQuestGiver(), save.Boss);
		Assert.Equal(NPC.QuestStatus.TurnIn, save.Boss.GetNpcState());
		Assert.Single(save.Rooms);
		Assert.DoesNotContain(save.Reinforcements, q => q.GetNpcState() == NPC.QuestStatus.Available);

		// back from the dungeon with the boss beaten: the quest giver waits at the street's start
		save.Boss.MarkPending();
		save.Reinforcements = null;
		int items = save.Items.Count + save.Boss.GetQuestData().Rewards.Count;
		town = Town();
		Assert.True(town.v_Talkbox.HasLines());
		ReadToTheEnd(town);
		Assert.Null(save.Boss);
		Assert.Contains(giver.GetQuestGiver().NpcType, save.Npcs);
		Assert.Equal(NPC.QuestStatus.Unavailable, giver.GetQuestGiver().GetNpcState());
		Assert.Equal(items, save.Items.Count);
		Assert.False(GameSession.CanStartFinalBattle());

		// the townsman rose a rank; the next visit gives him his next quest's lines
		Assert.Equal(2, giver.GetQuestGiver().GetNpcIndex());
		save.Reinforcements = null;
		Town();
		Assert.NotEmpty(giver.GetQuestGiver().GetDialogueLines());
	}

	[Fact]
	public void TheFinalBattleWaitsForEightQuestsAndNoBossAbroad()
	{
		TestScene.InDungeon();
		CampaignSave save = GameSession.CurrentSave;
		QuestGiver boss = save.Boss;
		for (int i = 1; i < 8; i++)
			save.Rooms.Add(save.Rooms[0]);
		Assert.False(GameSession.CanStartFinalBattle());

		boss.MarkPending();
		Assert.True(GameSession.CanStartFinalBattle());
		GameSession.CompleteDungeon();
		Assert.True(GameSession.CanStartFinalBattle());

		save.Rooms.RemoveAt(0);
		Assert.False(GameSession.CanStartFinalBattle());
	}
}
