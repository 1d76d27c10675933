using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game keeps its state in statics, as it does under the engine: every test starts from a
/// fresh save folder, an empty scene and the shipped data tables loaded once.
/// </summary>
public static class TestGame
{
	public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);

	/// <summary>Settings defaults, no save files, no scene, data loaded.</summary>
	public static void Start()
	{
		Directory.CreateDirectory(SaveFolder);
		Application.persistentDataPath = SaveFolder;
		foreach (string file in Directory.GetFiles(SaveFolder))
			File.Delete(file);
		Engine.Clear();
		Engine.LevelLoader = null;
		// a level asked for with its logic kept, and never loaded, is forgotten
		typeof(ScreenBase).GetField("mKeepLogic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Popup.ClearOpenPopups();
		tk2dButton.pAllButtonsBlocked = false;
		Globals.pPause = false;
		ScreenBase.AudioControlInstance = null;
		GameSettings.Initialize();
		SaveManager.Initialize();
		GameSession.ClearSave();
		GameDataLoader.Reset();
		GameDataLoader.LoadAll();
		GameBalance.RecalculateDamage();
	}
}
