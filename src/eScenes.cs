/// <summary>
/// Thirteen scenes numbered 0 to 12, so COUNT has the value thirteen.
/// </summary>
public enum eScenes
{
	eSceneSplashscreen,
	eSceneTitleMenu,
	eSceneCredits,
	eSceneTavern,
	eSceneTown,
	eSceneTemple,
	eSceneLibrary,
	eSceneInventory,
	eSceneOverland,
	eSceneBattle,
	eSceneRoomTreasure,
	eSceneGraveyard,
	eSceneProgress,
	COUNT
}
