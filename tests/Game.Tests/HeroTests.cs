/*
 * Covers hiring in the tavern, rerolling a campaign, renaming a hero, saving a hero with the
 * campaign, and buying drinks. Tavern() starts a fresh first campaign and builds the tavern screen
 * with two skill-popup positions. The candidate list and the selection handler are private and are
 * reached by reflection, so renaming them in Tavern breaks these tests. Hire selects a hero and
 * then confirms, so each hire depends on the selection made just before it.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class HeroTests
{
	static Tavern Tavern()
	{
		TestGame.Start();
		GameSession.StartNewCampaign(CampaignSave.eCampaigns.Campaign1);
		return TestScene.Screen<Tavern>(eScenes.eSceneTavern, t => t.v_HeroSkillsPopupPositions = new UnityEngine.Vector3[2]);
	}

	static List<CharacterHero> Candidates(Tavern tavern)
	{
		return (List<CharacterHero>)TestScene.Field(tavern, "candidates");
	}

	static void Hire(Tavern tavern, CharacterHero hero)
	{
		// EventSelectHero is private and is invoked by reflection; EventPopupHire then hires
		// whichever hero was selected last.
		typeof(Tavern).GetMethod("EventSelectHero", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tavern, new object[] { hero });
		tavern.EventPopupHire();
	}

	[Fact]
	public void TavernOffersUnlockedClassesAndHiresThreeHeroes()
	{
		Tavern tavern = Tavern();
		List<CharacterHero> candidates = Candidates(tavern);

		// six candidates in the first campaign, none of the classes an achievement still locks
		Assert.Equal(6, candidates.Count);
		Assert.All(candidates, c => Assert.True(AchievementManager.IsHeroUnlocked(c.GetHeroData()._class)));
		Assert.DoesNotContain(candidates, c => c.GetHeroData()._class == HeroDatabase.eHeroesClasses.Lich);

		// Four hires are tried, but the party holds only three, so the fourth candidate stays out
		// until EventButtonUnhire3 frees a place.
		for (int i = 0; i < 4; i++)
			Hire(tavern, candidates[i]);
		Assert.Equal(3, GameSession.CurrentSave.Heroes.Count);
		Assert.DoesNotContain(candidates[3].GetHeroData(), GameSession.CurrentSave.Heroes);

		tavern.EventButtonUnhire3();
		Assert.Equal(2, GameSession.CurrentSave.Heroes.Count);
		Hire(tavern, candidates[3]);
		Assert.Contains(candidates[3].GetHeroData(), GameSession.CurrentSave.Heroes);
	}

	[Fact]
	public void RerollNeedsCampaignProgress()
	{
		Tavern tavern = Tavern();
		// After the reset, each TryRestartCampaign succeeds until the campaign index reaches 0;
		// with an index of 3, three restarts succeed and the fourth is refused.
		AchievementManager.ResetCurrentCampaign();
		int rerolls = AchievementManager.GetCurrentCampaignIndex();
		Assert.True(rerolls > 0);

		for (int i = 0; i < rerolls; i++)
			Assert.True(GameSession.TryRestartCampaign());
		Assert.Equal(0, AchievementManager.GetCurrentCampaignIndex());
		Assert.False(GameSession.TryRestartCampaign());
	}

	static string Name(PopupHeroRename popup)
	{
		// Reads the name being typed from text mesh 3 of the popup's content.
		return popup.Content.GetTextMesh(3).text;
	}

	[Fact]
	public void RenamingNeedsItsAchievementAndRejectsAnEmptyName()
	{
		Tavern tavern = Tavern();
		CharacterHero hero = Candidates(tavern)[0];
		typeof(Tavern).GetMethod("EventSelectHero", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tavern, new object[] { hero });
		string name = hero.GetName();

		tavern.EventPopupChangeHeroName();
		// While achievement 53 is locked, the rename popup does not open.
		Assert.False(tavern.v_Popup_HeroRename.IsVisible());

		AchievementManager.FindAchievement(53).Unlock();
		tavern.EventPopupChangeHeroName();
		PopupHeroRename popup = tavern.v_Popup_HeroRename;
		Assert.True(popup.IsVisible());
		// Erasing the whole name and pressing OK keeps the old name; typing Bo afterwards renames
		// the hero.
		while (Name(popup).Length > 0)
			popup.OnKeyboardCharacter(KeyboardControl.EraseChar);
		popup.EventButtonOK();
		Assert.Equal(name, hero.GetName());

		foreach (char c in "Bo")
			popup.OnKeyboardCharacter(c);
		popup.EventButtonOK();
		Assert.Equal("Bo", hero.GetName());
	}

	[Fact]
	public void AHeroIsWrittenAndReadBackWithTheCampaignSave()
	{
		TestGame.Start();
		TestScene.Party(HeroDatabase.eHeroesClasses.Barbarian, HeroDatabase.eHeroesClasses.Shapeshifter, HeroDatabase.eHeroesClasses.Priest);
		TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		Hero hero = GameSession.CurrentSave.Heroes[1];
		// Nickname, attributes, level, experience, health, attribute points, an emptied passive
		// slot and a skill are all changed before saving, so each must survive the save and load.
		hero.SetNickname("Bo");
		hero._STR += 3;
		hero.level = 4;
		hero.currentExp = GameBalance.ExpTable[4] + 5;
		hero.currentHP = 11;
		hero.availableAttributePoints = 2;
		// The assertions check that slot 0 is read back as null while slot 2 keeps its item.
		hero._passiveItems[0] = null;
		ItemActiveDatabase.eItemActiveClasses skill = hero._skillItems[1].ActiveClass;
		SaveManager.SaveStats();

		Assert.True(SaveManager.LoadAll());
		SaveManager.OpenCollectionReader();
		SaveManager.CloseReader();

		Hero loaded = GameSession.CurrentSave.Heroes[1];
		Assert.NotSame(hero, loaded);
		Assert.Equal(HeroDatabase.eHeroesClasses.Shapeshifter, loaded._class);
		Assert.Equal("Bo", loaded.GetNickname());
		Assert.Equal(new[] { hero._LIF, hero._FAI, hero._STR, hero._DEX, hero._INT }, new[] { loaded._LIF, loaded._FAI, loaded._STR, loaded._DEX, loaded._INT });
		Assert.Equal(new[] { 4, hero.currentExp, 11, 2 }, new[] { loaded.level, loaded.currentExp, loaded.currentHP, loaded.availableAttributePoints });
		Assert.Equal(hero._activeItems[0].ActiveClass, loaded._activeItems[0].ActiveClass);
		Assert.Null(loaded._passiveItems[0]);
		Assert.Equal(hero._passiveItems[2].PassiveClass, loaded._passiveItems[2].PassiveClass);
		Assert.Equal(skill, loaded._skillItems[1].ActiveClass);
	}

	[Fact]
	public void TheHiredPartyLeavesTheTavernForTheTown()
	{
		Tavern tavern = Tavern();
		// the hired heroes' displays show their five attributes as segmented gauges, and no health counter
		UnityEngine.GameObject gauge = TestScene.Widget(tavern.gameObject, "AttributeGauge");
		Placeholders.Fill(gauge.AddComponent<GaugeSegmented>());
		foreach (HeroDisplay display in tavern.v_HeroDisplays)
		{
			display.v_Prefab_HeroAttributeGauge = gauge;
			display.v_HP_Text = null;
			display.v_AttributeFactors = new tk2dTextMesh[5];
		}
		// the player reads the welcome, then picks three heroes, a second or so apart
		tavern.EventPopupWelcomeButtonOK();
		List<CharacterHero> candidates = Candidates(tavern);
		for (int i = 0; i < 3; i++)
		{
			TestScene.RunUntil(() => false, 30);
			Hire(tavern, candidates[i]);
		}

		// the start button's message; the barkeeper's farewell is read to its end
		string level = TestScene.NextLevel(() => tavern.SendMessage("EventButtonStart"), () =>
		{
			if (!tavern.v_Talkbox.HasLines() || !tavern.v_Talkbox.v_TalkingText.IsFinished())
				return false;
			tavern.v_Talkbox.EventTalkAdvance();
			return true;
		});
		Assert.Equal("SceneTown", level);
		// Starting from the tavern must write the stats files and leave all three heroes with
		// positive health.
		Assert.True(SaveManager.HasStatsFiles());
		Assert.Equal(3, GameSession.CurrentSave.Heroes.Count);
		Assert.All(GameSession.CurrentSave.Heroes, h => Assert.True(h.currentHP > 0));
	}

	[Fact]
	public void APartyInTheTavernBuysDrinksItCanPayForAndLeaves()
	{
		TestScene.NewParty();
		// small is the secondary output and large is five times it. Gold becomes large + small -
		// 1, so drink 2 is bought and drink 1 then cannot be paid for. For example, with small 10
		// and large 50, gold starts at 59, drink 2 leaves 9, and 9 is too little for drink 1.
		int small = Globals.RoundToInt(GameBalance.GetSecondaryOutput()), large = Globals.RoundToInt(GameBalance.GetSecondaryOutput() * 5);
		GameSession.CurrentSave.SpendGold(GameSession.CurrentSave.GetGold());
		GameSession.CurrentSave.AddGold(large + small - 1);
		Tavern tavern = TestScene.Screen<Tavern>(eScenes.eSceneTavern, t => t.v_HeroSkillsPopupPositions = new UnityEngine.Vector3[2]);

		tavern.EventButtonDecisionDrink2();
		tavern.EventButtonDecisionDrink1();
		Assert.Equal(new[] { 0, 1, 0, 0 }, GameSession.CurrentSave.Drinks.ToArray());
		Assert.Equal(small - 1, GameSession.CurrentSave.GetGold());

		Assert.Equal("SceneTown", TestScene.NextLevel(tavern.EventButtonDecisionLeave));
	}
}
