// Stand-in for the Unity engine (UnityEngine.GameObject): components, active state, cloning.
// Not Unity's code: written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		private Transform m_Transform;
		private bool m_ActiveSelf = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Engine.Register(this);
		}

		private GameObject(bool bare) { }

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_ActiveSelf)
						return false;
				return !m_Destroyed;
			}
		}

		/// <summary>
		/// Adds a Renderer when there is none, so it never gives null; Unity gives null then.
		/// </summary>
		public Renderer renderer { get { return GetComponent<Renderer>() ?? AddComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			m_ActiveSelf = value;
			// Only Awake runs when activated; Unity also calls OnEnable, and OnDisable on
			// deactivation, which nothing here calls.
			if (value && activeInHierarchy)
				Engine.WakeHierarchy(this);
		}

		private void Attach(Component c)
		{
			c.m_GameObject = this;
			Components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.name = name;
			Attach(c);
			if (activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		/// <summary>Adds a component by its class name, looked up in the loaded assemblies.</summary>
		public Component AddComponent(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null && typeof(Component).IsAssignableFrom(t))
					return AddComponent(t);
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), false))
				list.Add((T)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					list.Add(c);
			foreach (Transform child in go.transform.Children)
				Collect(child.gameObject, type, includeInactive, list);
		}

		/// <summary>Calls the method of that name on every behaviour of this object.</summary>
		public void SendMessage(string methodName)
		{
			foreach (Component c in Components.ToArray())
			{
				MethodInfo m = Engine.FindMessage(c.GetType(), methodName);
				// An object where no component has the method does nothing here, where Unity's
				// default logs an error.
				if (m != null)
					m.Invoke(c, null);
			}
		}

		internal GameObject Clone()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(map, null);
			clone.name = name + "(Clone)";
			foreach (Object o in map.Values)
				if (o is Component && !(o is Transform))
					Remap(o, map);
			if (clone.activeInHierarchy)
				Engine.WakeHierarchy(clone);
			return clone;
		}

		private GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject go = new GameObject(true);
			go.name = name;
			go.m_ActiveSelf = m_ActiveSelf;
			map[this] = go;
			foreach (Component c in Components)
			{
				Component copy = (Component)c.ShallowCopy();
				copy.m_GameObject = go;
				copy.ResetEngineState();
				go.Components.Add(copy);
				map[c] = copy;
				if (c is Transform)
					go.m_Transform = (Transform)copy;
			}
			go.m_Transform.ResetHierarchy(parent);
			Engine.Register(go);
			foreach (Transform child in m_Transform.Children)
				child.gameObject.CloneTree(map, go.m_Transform);
			return go;
		}

		internal Component FindCloneOf(Component original)
		{
			int index = original.gameObject.Components.IndexOf(original);
			return Components[index];
		}

		/// <summary>
		/// Only fields holding an Object, an array of Objects or a generic list are pointed at the
		/// copies; references inside nested objects keep pointing into the original, where Unity's
		/// Instantiate also remaps those in serializable nested classes.
		/// </summary>
		private static void Remap(Object target, Dictionary<Object, Object> map)
		{
			for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(target);
					if (value is Object)
					{
						Object mapped;
						if (map.TryGetValue((Object)value, out mapped))
							f.SetValue(target, mapped);
					}
					else if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
					{
						Array copy = (Array)((Array)value).Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object o = copy.GetValue(i) as Object;
							Object mapped;
							if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
								copy.SetValue(mapped, i);
						}
						f.SetValue(target, copy);
					}
					else if (value is IList && value.GetType().IsGenericType)
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							Object mapped;
							copy.Add(item is Object && map.TryGetValue((Object)item, out mapped) ? mapped : item);
						}
						f.SetValue(target, copy);
					}
				}
			}
		}
	}
}
