/*
 * Covers what lasts beyond one run. Achievements unlock through AchievementManager and reload with
 * SaveManager.LoadProgress. Lost and won runs are recorded in the graveyard and the high scores,
 * and the title menu offers Continue and campaigns from the saved state. Options are written and
 * read back, and a progress screen sums the stored results. Each test builds its screens with
 * TestScene.Screen and catches level loads with TestScene.NextLevel.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// What outlasts a run: achievements and the heroes they unlock, the graveyard's high scores, the
/// title menu's choices and the options.
/// </summary>
public class ProgressTests
{
	static TitleMenu Title()
	{
		return TestScene.Screen<TitleMenu>(eScenes.eSceneTitleMenu);
	}

	[Fact]
	public void KillingTheAchievementsEnemyUnlocksItShowsItsPopupAndKeepsIt()
	{
		TestScene.NewParty();
		Temple temple = TestScene.Screen<Temple>(eScenes.eSceneTemple);
		// Achievement 1 is tied to killing the goblin army boss. The bee swarm sent first must not
		// unlock it.
		Achievement kill = AchievementManager.FindAchievement(1);
		Assert.False(kill.IsUnlocked());

		AchievementManager.EnsurePopupQueue();
		AchievementManager.ProcessEnemies(new List<CharacterEnemy> { GameSession.SpawnEnemy(MonsterDatabase.MonsterId.Overland_BeeSwarm) });
		Assert.False(kill.IsUnlocked());
		AchievementManager.ProcessEnemies(new List<CharacterEnemy> { GameSession.SpawnEnemy(MonsterDatabase.MonsterId.GoblinOutpost_Boss_M_CT_GobArmy) });
		Assert.True(kill.IsUnlocked());
		// Unlocking only queues the popup. It appears when CheckPopups runs, showing the
		// achievement's title.
		Assert.False(temple.v_Popup_Achievement.IsVisible());

		AchievementManager.CheckPopups();
		Assert.True(temple.v_Popup_Achievement.IsVisible());
		Assert.Equal(kill.GetTitle(), temple.v_Popup_Achievement.v_Container_Achievement.GetTextMesh(1).text);

		// After the manager is cleared, LoadProgress must restore achievement 1 as unlocked and
		// leave achievement 2 locked.
		AchievementManager.Clear();
		SaveManager.LoadProgress();
		Assert.True(AchievementManager.FindAchievement(1).IsUnlocked());
		Assert.False(AchievementManager.FindAchievement(2).IsUnlocked());
	}

	[Fact]
	public void ALuckyChestUnlocksAHeroShownAfterItsAchievement()
	{
		TestScene.NewParty();
		Temple temple = TestScene.Screen<Temple>(eScenes.eSceneTemple);
		PopupAchievement popup = temple.v_Popup_Achievement;
		// the hero page shows the hero's animation
		Placeholders.Fill(popup.v_Container_Hero.v_Objects[0].AddComponent<Animation2D>());
		Assert.False(AchievementManager.IsHeroUnlocked(HeroDatabase.eHeroesClasses.Psionic));

		// a chest opened against a chance above the achievement's limit unlocks nothing
		AchievementManager.ProcessValueAtMost(50);
		Assert.False(AchievementManager.IsHeroUnlocked(HeroDatabase.eHeroesClasses.Psionic));
		// 5 is within the achievement's limit, so Psionic is unlocked.
		AchievementManager.ProcessValueAtMost(5);
		Assert.True(AchievementManager.IsHeroUnlocked(HeroDatabase.eHeroesClasses.Psionic));

		// The popup has two pages: the first close moves from the achievement page to the hero
		// page, and the second close hides the popup.
		Assert.True(popup.v_Container_Achievement.gameObject.activeSelf);
		popup.EventClose();
		Assert.True(popup.IsVisible());
		Assert.True(popup.v_Container_Hero.gameObject.activeSelf);
		popup.EventClose();
		Assert.False(popup.IsVisible());
	}

	[Fact]
	public void ContinueIsOfferedOnlyWhenARunIsSaved()
	{
		TestGame.Start();
		// With no saved run, Continue is disabled.
		Assert.False(Title().v_Button_Continue.enabled);

		TestScene.NewParty();
		TestScene.Screen<Temple>(eScenes.eSceneTemple);
		// Once a run is saved, Continue is enabled, loads the temple, and restores the three
		// heroes.
		SaveManager.SaveStats();
		TitleMenu title = Title();
		Assert.True(title.v_Button_Continue.enabled);
		Assert.Equal("SceneTemple", TestScene.NextLevel(title.EventButtonContinue));
		Assert.Equal(3, GameSession.CurrentSave.Heroes.Count);
	}

	[Fact]
	public void AbandoningARunScoresItDeletesItAndOffersTheUnlockedCampaigns()
	{
		TestScene.NewParty();
		TestScene.Screen<Temple>(eScenes.eSceneTemple);
		SaveManager.SaveStats();
		TitleMenu title = Title();

		// With a saved run, a new game first asks to abandon it. Yes deletes the stats files,
		// disables Continue, and records exactly one high score, at Tier.High.
		title.EventButtonNewGame();
		Assert.True(title.v_Popup_AbandonGame.IsVisible());
		title.EventPopupNewGameWarningButtonYesAbandon();
		Assert.False(SaveManager.HasStatsFiles());
		Assert.False(title.v_Button_Continue.enabled);
		List<GameState> scores = null;
		SaveManager.LoadHighScores(ref scores);
		Assert.Equal(CampaignSave.Tier.High, Assert.Single(scores).Difficulty);

		Assert.True(title.v_Popup_CampaignSelect.IsVisible());
		// Campaign 1's button is enabled and campaign 2's is disabled, with its object 3 shown.
		Assert.True(title.v_Campaigns[0].v_Objects[2].GetComponent<tk2dButton>().enabled);
		Assert.False(title.v_Campaigns[1].v_Objects[2].GetComponent<tk2dButton>().enabled);
		Assert.True(title.v_Campaigns[1].v_Objects[3].activeSelf);
		// The locked campaign loads nothing, and the title stays the current screen.
		title.EventCampaign2();
		Assert.Same(title, ScreenBase.Current);
		Assert.Equal("SceneTavern", TestScene.NextLevel(title.EventCampaign1));
		Assert.Equal(CampaignSave.eCampaigns.Campaign1, GameSession.CurrentSave.CurrentCampaign);
	}

	static Graveyard Graveyard()
	{
		return TestScene.Screen<Graveyard>(eScenes.eSceneGraveyard, g =>
		{
			// a tombstone: its sprite, and its button beneath it
			g.v_Prefab_Tombstone = new UnityEngine.GameObject("Tombstone");
			g.v_Prefab_Tombstone.AddComponent<tk2dSprite>();
			TestScene.Child(g.v_Prefab_Tombstone, "Button").AddComponent<tk2dButton>();
		});
	}

	[Fact]
	public void TheGraveyardKeepsItsCountOfDefeats()
	{
		TestGame.Start();
		// Two runs are lost in turn, each ending at the graveyard, so two defeats are counted.
		for (int i = 0; i < 2; i++)
		{
			TestScene.Party(HeroDatabase.eHeroesClasses.Barbarian, HeroDatabase.eHeroesClasses.Rogue, HeroDatabase.eHeroesClasses.Priest);
			TestScene.Screen<Temple>(eScenes.eSceneTemple);
			// a run lost, as a lost battle ends it
			Assert.Equal("SceneGraveyard", TestScene.NextLevel(() => GameSession.FinishDungeon(CampaignSave.Tier.Low)));
		}
		Graveyard graveyard = Graveyard();
		// the two tombstones stand side by side, a tombstone's width and more apart
		float[] x = System.Array.ConvertAll(new[] { "Tombstone_0", "Tombstone_1" }, n => graveyard.v_ContainerTombstones.transform.FindChild(n).localPosition.x);
		// The tombstones are named by index, and their x positions must differ by more than 80.
		Assert.True(System.Math.Abs(x[1] - x[0]) > 80f);
		// the tables number each achievement after its type
		int defeats = (int)AchievementDatabase.eAchievementTypes.DefeatCountPersistent + 1;
		Assert.Equal(2, AchievementManager.FindAchievement(defeats).GetProgress());

		// The defeat count must be the same after reloading progress.
		SaveManager.LoadProgress();
		Assert.Equal(2, AchievementManager.FindAchievement(defeats).GetProgress());
	}

	[Fact]
	public void AWonCampaignIsRecordedInTheGraveyardAndUnlocksTheNext()
	{
		TestScene.NewParty();
		Town town = TestScene.Screen<Town>(eScenes.eSceneTown);
		// The final end game leads to the graveyard and clears the current save. The graveyard
		// then shows one tombstone, and the gravedigger's text starts with "1 ".
		Assert.Equal("SceneGraveyard", TestScene.NextLevel(town.EventButtonFinalEndGame));
		Assert.Null(GameSession.CurrentSave);

		Graveyard graveyard = Graveyard();
		Assert.Single(System.Array.FindAll(graveyard.v_ContainerTombstones.GetComponentsInChildren<tk2dSprite>(), t => t.name.StartsWith("Tombstone_")));
		Assert.StartsWith("1 ", graveyard.v_SpeechBubbleGravedigger.text);

		TitleMenu title = Title();
		title.EventButtonNewGame();
		// The won first campaign unlocks the second, while the third stays locked.
		Assert.True(title.v_Campaigns[1].v_Objects[2].GetComponent<tk2dButton>().enabled);
		Assert.False(title.v_Campaigns[2].v_Objects[2].GetComponent<tk2dButton>().enabled);
	}

	[Fact]
	public void OptionsAreWrittenAndANewLanguageReloadsTheData()
	{
		TestGame.Start();
		TitleMenu title = Title();
		title.EventButtonPause();
		PopupPause options = title.v_Popup_Pause;
		options.EventCheckboxMusic();
		options.EventCheckboxSFX();
		options.EventButtonResolution2();
		options.EventButtonOptionsBack();
		// The asserts come after Initialize and LoadSettings, so they check the values read back
		// from what the options popup wrote.
		GameSettings.Initialize();
		SaveManager.LoadSettings();
		Assert.False(GameSettings.EnableHints);
		Assert.False(GameSettings.EnableSound);
		Assert.False(tk2dCamera.pOptionsResolutionFullscreen);

		// the title menu again, as the next level would bring it
		UnityEngine.Engine.Clear();
		title = Title();
		title.EventButtonPause();
		// Choosing German loads the splash screen and unloads the game data, and the language
		// survives a settings reload.
		Assert.Equal("SceneSplashscreen", TestScene.NextLevel(title.v_Popup_Pause.EventCheckboxGerman));
		Assert.Equal(GameSettings.eLanguages.German, GameSettings.CurrentLanguage);
		Assert.False(GameDataLoader.IsLoaded());
		GameSettings.Initialize();
		SaveManager.LoadSettings();
		Assert.Equal(GameSettings.eLanguages.German, GameSettings.CurrentLanguage);
	}

	[Fact]
	public void TheProgressScreenSumsCampaignsWonAndAchievementsUnlocked()
	{
		// the first campaign won, the second lost: the high scores tell
		TestScene.NewParty();
		// Two high scores: campaign 1 at Tier.Medium, then campaign 2 at Tier.Low.
		SaveManager.SaveHighScore(new GameState(CampaignSave.Tier.Medium, GameSession.CurrentSave));
		GameSession.CurrentSave.CurrentCampaign = CampaignSave.eCampaigns.Campaign2;
		SaveManager.SaveHighScore(new GameState(CampaignSave.Tier.Low, GameSession.CurrentSave));
		SaveManager.LoadProgress();
		AchievementManager.FindAchievement(1).Unlock();
		SaveManager.SaveProgress();

		ScreenProgress progress = TestScene.Screen<ScreenProgress>(eScenes.eSceneProgress, p =>
		{
			p.v_PrefabNPCProgressDisplay = TestScene.Widget(p.gameObject, "NPCDisplay");
			Placeholders.Fill(p.v_PrefabNPCProgressDisplay.AddComponent<Container>());
			p.v_PrefabHeroProgressDisplay = TestScene.Widget(p.gameObject, "HeroDisplay");
			Container hero = p.v_PrefabHeroProgressDisplay.AddComponent<Container>();
			Placeholders.Fill(hero);
			Placeholders.Fill(hero.v_Objects[0].AddComponent<Animation2D>());
			p.v_PrefabManager.v_Prefab_Achievement = TestScene.Widget(p.gameObject, "AchievementDisplay");
			Placeholders.Fill(p.v_PrefabManager.v_Prefab_Achievement.AddComponent<Container>());
		});

		// Campaign 1 shows its count of 1 in text mesh 2 and campaign 2 in text mesh 1.
		Assert.Equal("1", progress.v_Campaigns[0].GetTextMesh(2).text);
		Assert.Equal("1", progress.v_Campaigns[1].GetTextMesh(1).text);
		// one campaign of three is a third of 40%, and every townsman is still at the first rank
		Assert.Equal("13 %", progress.v_Gauges[0].v_OptionalPercentLabel.text);
		// One achievement unlocked out of all of them, rounded. With 25 achievements this reads "4
		// %".
		Assert.Equal(Globals.RoundToInt(100f / AchievementManager.GetAchievementCount()) + " %", progress.v_Gauges[2].v_OptionalPercentLabel.text);
		// The unlocked-state line shows the raw text key, surrounded by asterisks.
		Assert.Equal("*** Achievement_AchievementUnlocked! ***", progress.v_TextMesh_AchievementsState.text);
	}
}
