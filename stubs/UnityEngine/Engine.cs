// Stand-in for the Unity engine's player loop. Not part of Unity's API: the host and the tests call
// Engine.RunFrame() to run one frame (Awake, Start, Update by name, as Unity does), and
// Engine.LevelLoader builds the level that Application.LoadLevel asks for.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static List<GameObject> s_Objects = new List<GameObject>();
		private static List<Object> s_DestroyQueue = new List<Object>();
		private static string s_PendingLevel;

		/// <summary>Seconds that one frame lasts.</summary>
		public static float FrameStep = 1f / 30f;

		/// <summary>Number of frames run so far.</summary>
		public static int FrameCount;

		/// <summary>Called with the level's name once Application.LoadLevel has ended the current scene.</summary>
		public static Action<string> LevelLoader;

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed)
					yield return go;
		}

		internal static MethodInfo FindMessage(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
					return m;
			}
			return null;
		}

		private static void Call(Component c, string message)
		{
			MethodInfo m = FindMessage(c.GetType(), message);
			if (m == null)
				return;
			try
			{
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.m_Awoken || b.m_Destroyed)
				return;
			b.m_Awoken = true;
			Call(b, "Awake");
		}

		internal static void WakeHierarchy(GameObject go)
		{
			foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), false))
				Wake(c);
		}

		internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); }

		internal static void RequestLevel(string name) { s_PendingLevel = name; }

		/// <summary>Runs one frame: Start for new behaviours, then Update, then destroys and level loads.</summary>
		public static void RunFrame()
		{
			FrameCount++;
			Time.Advance(FrameStep);
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.m_Destroyed)
							live.Add((MonoBehaviour)c);
			foreach (MonoBehaviour b in live)
			{
				if (!Alive(b) || b.m_Started)
					continue;
				Wake(b);
				b.m_Started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in live)
				if (Alive(b) && b.m_Started)
					Call(b, "Update");
			EndFrame();
		}

		private static bool Alive(MonoBehaviour b)
		{
			return !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		private static void EndFrame()
		{
			Object[] queue = s_DestroyQueue.ToArray();
			s_DestroyQueue.Clear();
			foreach (Object o in queue)
				DestroyNow(o);
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				Clear();
				Application.loadedLevelName = level;
				if (LevelLoader != null)
					LevelLoader(level);
			}
		}

		private static void DestroyNow(Object o)
		{
			if (o is GameObject)
			{
				GameObject go = (GameObject)o;
				foreach (Component c in go.GetComponentsInChildren(typeof(Component), true))
				{
					c.m_Destroyed = true;
					c.gameObject.m_Destroyed = true;
				}
				go.m_Destroyed = true;
				go.transform.parent = null;
			}
			else if (o is Component)
			{
				o.m_Destroyed = true;
				((Component)o).gameObject.Components.Remove((Component)o);
			}
			else
				o.m_Destroyed = true;
		}

		/// <summary>Ends the current scene: every object is destroyed.</summary>
		public static void Clear()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.Components)
					c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_DestroyQueue.Clear();
		}
	}
}
