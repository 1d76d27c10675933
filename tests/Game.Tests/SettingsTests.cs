/*
 * Round-trips the settings through SaveManager: written values must come back after a reset, while
 * a missing or unreadable file makes LoadSettings return false and the language fall back to
 * English.
 */
using System.IO;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void WrittenSettingsAreReadBack()
	{
		TestGame.Start();
		GameSettings.CurrentLanguage = GameSettings.eLanguages.German;
		GameSettings.EnableHints = false;
		GameSettings.EnableSound = false;
		GameSettings.DesignWidth = 800;
		GameSettings.DesignHeight = 600;
		tk2dCamera.pOptionsResolutionFullscreen = true;
		SaveManager.WriteSettings();

		// Resetting the values in memory first means the asserts below can only pass if
		// LoadSettings read them from the file.
		GameSettings.Initialize();
		tk2dCamera.pOptionsResolutionFullscreen = false;
		Assert.True(SaveManager.LoadSettings());

		Assert.Equal(GameSettings.eLanguages.German, GameSettings.CurrentLanguage);
		Assert.False(GameSettings.EnableHints);
		Assert.False(GameSettings.EnableSound);
		Assert.True(tk2dCamera.pOptionsResolutionFullscreen);
		Assert.Equal(800, GameSettings.DesignWidth);
		Assert.Equal(600, GameSettings.DesignHeight);
	}

	[Fact]
	public void MissingOrBrokenSettingsFallBackToDefaults()
	{
		TestGame.Start();
		GameSettings.CurrentLanguage = GameSettings.eLanguages.German;
		Assert.False(SaveManager.LoadSettings());
		Assert.Equal(GameSettings.eLanguages.English, GameSettings.CurrentLanguage);

		// The non-numeric width makes the whole file fail, so the German line before it is not
		// kept either.
		File.WriteAllText(Path.Combine(TestGame.SaveFolder, "settings.txt"), "Language=GERMAN\nWindowWidth=wide\n");
		Assert.False(SaveManager.LoadSettings());
		Assert.Equal(GameSettings.eLanguages.English, GameSettings.CurrentLanguage);
	}
}
