// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, Transform).
// Not Unity's code: written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

		internal virtual void ResetEngineState() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;

		internal override void ResetEngineState()
		{
			m_Awoken = false;
			m_Started = false;
		}
	}

	public class Transform : Component
	{
		private Transform m_Parent;
		internal List<Transform> Children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation = Quaternion.identity;

		internal void ResetHierarchy(Transform parent)
		{
			Children = new List<Transform>();
			m_Parent = parent;
			if (parent != null)
				parent.Children.Add(this);
		}

		/// <summary>Re-parents and keeps the world position, as Unity 4 does.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 world = position;
				if (m_Parent != null)
					m_Parent.Children.Remove(this);
				m_Parent = value;
				if (value != null)
					value.Children.Add(this);
				position = world;
			}
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
				return s;
			}
		}

		public Vector3 position
		{
			get
			{
				if (m_Parent == null)
					return localPosition;
				Vector3 p = m_Parent.position;
				Vector3 s = m_Parent.lossyScale;
				// Applies the parents' scales but no rotation, so under a rotated parent a child
				// lands where Unity would not place it.
				return new Vector3(p.x + localPosition.x * s.x, p.y + localPosition.y * s.y, p.z + localPosition.z * s.z);
			}
			set
			{
				if (m_Parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 p = m_Parent.position;
				Vector3 s = m_Parent.lossyScale;
				localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
			}
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform FindChild(string name)
		{
			// Matches only direct children by name; Unity's lookup also accepts a path such as
			// a/b.
			foreach (Transform c in Children)
				if (c.gameObject.name == name)
					return c;
			return null;
		}
	}
}
