// Stand-in for the Unity engine's application, platform, screen, input, time, resources and logging.
// Not Unity's code: plain state written from what the game calls; nothing is rendered and no device is read.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, OSXPlayer, OSXDashboardPlayer, IPhonePlayer, Android }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string s_DataPath;
		internal static LogCallback s_LogCallback;

		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isConsolePlatform { get { return false; } }
		/// <summary>
		/// Always LinuxPlayer, whatever runs it, where Unity reports the real platform; the flags
		/// above are fixed at false as well.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get; internal set; }

		/// <summary>A real folder for settings and saves; the host or a test may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(root))
						root = Path.GetTempPath();
					s_DataPath = Path.Combine(root, "DungeonCrawlerStandIn");
				}
				Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
			set { s_DataPath = value; }
		}

		/// <summary>Ends the current scene at the end of the frame and hands the level to Engine.LevelLoader.</summary>
		public static void LoadLevel(string name)
		{
			Engine.RequestLevel(name);
		}

		public static bool QuitRequested;

		public static void Quit()
		{
			// Only raises the flag for the host to read, where a Unity player closes itself.
			QuitRequested = true;
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// With no callback registered the message goes nowhere, where Unity always writes it
			// to the player log as well.
			if (Application.s_LogCallback != null)
				Application.s_LogCallback(message == null ? "Null" : message.ToString(), "", LogType.Log);
		}
	}

	public class AsyncOperation { }

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;
		public TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.bytes beside the running program into a TextAsset.</summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
			if (!File.Exists(file))
				return null;
			TextAsset asset = new TextAsset(File.ReadAllBytes(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	public static class Time
	{
		private static float s_Delta;
		public static float time { get; private set; }
		public static float deltaTime { get { return s_Delta; } }
		/// <summary>
		/// Not smoothed: it equals deltaTime, unlike Unity's, which averages recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_Delta; } }

		internal static void Advance(float step)
		{
			s_Delta = step;
			time += step;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }

		static Screen()
		{
			width = 1280;
			height = 720;
		}

		public static Resolution[] resolutions
		{
			get
			{
				Resolution r = new Resolution();
				r.width = 1920;
				r.height = 1080;
				return new Resolution[] { r };
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public enum KeyCode
	{
		None, Backspace, Delete, Escape, Space, Period, Semicolon, Quote, BackQuote, LeftBracket, LeftShift, RightShift
	}

	/// <summary>Nothing is pressed unless the host or a test says so through the stand-in-only setters.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		private static readonly bool[] s_Mouse = new bool[3];
		private static readonly bool[] s_MousePrevious = new bool[3];
		private static int s_MouseFrame;

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) s_Keys.Add(key); else s_Keys.Remove(key);
		}

		public static void SetMouseButton(int button, bool down)
		{
			s_MousePrevious[button] = s_Mouse[button];
			s_Mouse[button] = down;
			s_MouseFrame = Engine.FrameCount;
		}

		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		/// <summary>
		/// True on every frame the key is held, where Unity's GetKeyDown is true only in the frame
		/// it was pressed.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetMouseButton(int button) { return s_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Mouse[button] && !s_MousePrevious[button] && s_MouseFrame == Engine.FrameCount; }
		public static bool GetMouseButtonUp(int button) { return !s_Mouse[button] && s_MousePrevious[button] && s_MouseFrame == Engine.FrameCount; }
	}
}
