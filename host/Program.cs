using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: runs the first scene, SceneSplashscreen, on the stand-in engine. On a first run it
/// answers the language question as the scene's buttons would (English), then ends when the
/// splash asks the engine for the next level.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string nextLevel = null;
		Engine.LevelLoader = level => nextLevel = level;

		Splashscreen splash = SplashScene.Build();
		for (int frame = 0; frame < 10000 && nextLevel == null; frame++)
		{
			Engine.RunFrame();
			if (splash && splash.v_OptionsLanguage.gameObject.activeSelf)
			{
				Console.WriteLine("first run: choosing English");
				SplashScene.Button(splash.v_OptionsLanguage, 1).TriggerClick();
				Engine.RunFrame();
				SplashScene.Button(splash.v_OptionsLanguage, 0).TriggerClick();
			}
		}
		if (nextLevel == null)
		{
			Console.Error.WriteLine("the splash screen never asked for the next level");
			return 1;
		}
		Console.WriteLine("next level: " + nextLevel);
		Console.WriteLine("settings: " + Path.Combine(Application.persistentDataPath, "settings.txt"));
		return 0;
	}
}
