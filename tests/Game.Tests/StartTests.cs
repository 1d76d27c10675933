/*
 * Drives the splash screen through a first run, recording the level name passed to
 * Engine.LevelLoader instead of loading it. While the language panel waits, nothing is loaded and
 * no settings file exists; button 2 then button 0 saves German and moves to the title menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunAsksTheLanguageWritesTheSettingsAndLoadsTheTitleMenu()
	{
		TestGame.Start();
		string nextLevel = null;
		Engine.LevelLoader = level => nextLevel = level;
		Splashscreen splash = SplashScene.Build();

		Engine.RunFrame();
		for (int frame = 0; frame < 1000 && !splash.v_OptionsLanguage.gameObject.activeSelf; frame++)
			Engine.RunFrame();
		Assert.Null(nextLevel);
		Assert.False(File.Exists(Path.Combine(TestGame.SaveFolder, "settings.txt")));

		// Index 2 picks German, as the file check below shows; index 0 confirms.
		SplashScene.Button(splash.v_OptionsLanguage, 2).TriggerClick();
		Engine.RunFrame();
		SplashScene.Button(splash.v_OptionsLanguage, 0).TriggerClick();
		for (int frame = 0; frame < 100 && nextLevel == null; frame++)
			Engine.RunFrame();

		Assert.Equal("SceneTitleMenu", nextLevel);
		Assert.Contains("Language=GERMAN", File.ReadAllText(Path.Combine(TestGame.SaveFolder, "settings.txt")));
		Assert.Equal(eScenes.eSceneTitleMenu, ScreenBase.CurrentScene);
	}

	[Fact]
	public void LanguageOkStaysDisabledUntilALanguageIsPicked()
	{
		TestGame.Start();
		Splashscreen splash = SplashScene.Build();
		Engine.RunFrame();
		for (int frame = 0; frame < 1000 && !splash.v_OptionsLanguage.gameObject.activeSelf; frame++)
			Engine.RunFrame();
		Engine.RunFrame();

		SplashScene.Button(splash.v_OptionsLanguage, 0).TriggerClick();
		Engine.RunFrame();
		// The panel still showing means the confirm click was ignored while no language was
		// picked.
		Assert.True(splash.v_OptionsLanguage.gameObject.activeSelf);
	}
}
