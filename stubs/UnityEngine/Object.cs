// Stand-in for the Unity engine (UnityEngine.Object): names, lifetime and cloning of scene objects.
// Not Unity's code: written from what the game calls. A destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_Name = "";
		internal bool m_Destroyed;

		/// <summary>A component's name is its game object's.</summary>
		public string name
		{
			get { Component c = this as Component; return c != null && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.name : m_Name; }
			set { Component c = this as Component; if (c != null && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.name = value; else m_Name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && m_Destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return m_Name;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		/// <summary>Removes a game object (or a component) at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj)
				Engine.QueueDestroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject)
				return ((GameObject)original).Clone();
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject clone = c.gameObject.Clone();
				return clone.FindCloneOf(c);
			}
			return original.ShallowCopy();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			GameObject go = o is GameObject ? (GameObject)o : ((Component)o).gameObject;
			go.transform.position = position;
			return o;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.Components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}
}
