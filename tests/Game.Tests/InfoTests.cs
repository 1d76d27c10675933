/*
 * Drives three screens through their event handlers and checks the text they show: the temple's
 * help popup against the status effect registry, a quest log built by hand on the inventory
 * screen, and the credits scrolling over simulated frames.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>The help, the quest log and the credits: what they put on the screen.</summary>
public class InfoTests
{
	[Fact]
	public void TheHelpListsEveryStatusEffectWithItsTicks()
	{
		TestScene.NewParty();
		Temple temple = TestScene.Screen<Temple>(eScenes.eSceneTemple);
		temple.EventButtonHelp();

		PopupHelp help = temple.v_Popup_Help;
		Assert.True(help.IsVisible());
		string[] names = help.v_TextMesh_StatusEffects_StatusTexts.text.Split('\n');
		string[] ticks = help.v_TextMesh_StatusEffects_TicksTexts.text.Split('\n');
		// Starts at 1, so effect value 0 is never checked. Every later effect must appear by name,
		// and its ticks are read at the same line index, so both texts must split into lines in
		// the same order.
		for (int s = 1; s < (int)eStatusEffects.COUNT; s++)
		{
			StatusEffectData effect = StatusEffectRegistry.GetStatusEffect((eStatusEffects)s);
			int line = System.Array.IndexOf(names, effect.Name);
			Assert.True(line >= 0, effect.Name);
			// An effect with Level 0 or less must show an empty ticks line, not "0".
			Assert.Equal(effect.Level > 0 ? effect.Level.ToString() : string.Empty, ticks[line]);
		}
	}

	[Fact]
	public void TheQuestLogShowsTheQuestsAndTheRunsStatistics()
	{
		TestScene.InDungeon();
		GameSession.CurrentSave.AddGold(1234);
		Inventory inventory = TestScene.Screen<Inventory>(eScenes.eSceneInventory, i =>
		{
			// The screen's setup callback runs before the screen starts, so the popup, its quest
			// entry container and three hero statistics displays exist when EventButtonQuestLog
			// opens it.
			PopupQuestLog log = TestScene.Widget(i.gameObject, "QuestLog").AddComponent<PopupQuestLog>();
			Placeholders.Fill(log.gameObject.AddComponent<TabView>());
			Placeholders.Fill(log);
			Placeholders.Fill(log.v_Container_QuestLog.v_Objects[1].AddComponent<Container>());
			for (int h = 0; h < 3; h++)
				Placeholders.Fill(log.v_Container_Heroes.v_Objects[h].AddComponent<HeroStatisticsDisplay>());
			i.v_Popup_QuestLog = log;
		});
		inventory.EventButtonQuestLog();

		PopupQuestLog questLog = (PopupQuestLog)inventory.v_Popup_QuestLog;
		Container first = questLog.v_Container_QuestLog.GetComponentAt<Container>(1);
		Assert.Equal("#1", first.GetTextMesh(0).text);
		Assert.Equal(DungeonRegistry.GetDungeonName(DungeonRegistry.eDungeons.GoblinOutpost), first.GetTextMesh(1).text);
		// The 1234 gold added above must open the statistics' left column as the gold-looted line,
		// followed by a newline.
		Assert.StartsWith(Graveyard.GetLocalizedText(TextKey.Graveyard_Stat_GoldLooted, 1234) + "\n", questLog.v_Container_Statistics.v_TextMesh_Left.text);
	}

	[Fact]
	public void TheCreditsScrollRoundAndTheHeroesChangePlaces()
	{
		TestGame.Start();
		Credits credits = TestScene.Screen<Credits>(eScenes.eSceneCredits, c => c.v_Heroes = new BehaviorMove[3]);
		Assert.Contains("Credits_Closing", credits.v_TextMesh_Credits.text);
		// the heroes are shuffled to other places every few seconds
		HashSet<string> places = new HashSet<string>();
		float highest = 0f;
		// Records each hero arrangement and the highest scroll y, and stops at the first frame
		// where y falls below that peak. The scroll wraps there, so the peak must lie between 760
		// and 770.
		Assert.True(TestScene.RunUntil(() =>
		{
			places.Add(string.Join(",", (int[])TestScene.Field(credits, "mHeroPositions")));
			highest = System.Math.Max(highest, credits.v_Scrolling.localPosition.y);
			return credits.v_Scrolling.localPosition.y < highest;
		}, 3000));
		Assert.InRange(highest, 760f, 770f);
		Assert.True(places.Count > 1);
	}
}
