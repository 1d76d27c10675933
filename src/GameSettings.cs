/// <summary>
/// The player's options; SaveManager keeps them in the settings file.
/// </summary>
public static class GameSettings
{
	public enum eLanguages
	{
		English = 0,
		German = 1
	}

	public static eLanguages CurrentLanguage = eLanguages.English;
	/// <summary>Saved under the Music key; AudioControl plays music while it is set.</summary>
	public static bool EnableHints = true;
	public static bool EnableSound = true;
	public static int DesignWidth = (int)SceneInitializer.BaseWidth;
	public static int DesignHeight = (int)SceneInitializer.BaseHeight;

	/// <summary>Defaults, used when no settings file could be read.</summary>
	public static void Initialize()
	{
		CurrentLanguage = eLanguages.English;
		EnableHints = true;
		EnableSound = true;
		DesignWidth = (int)SceneInitializer.BaseWidth;
		DesignHeight = (int)SceneInitializer.BaseHeight;
	}
}
