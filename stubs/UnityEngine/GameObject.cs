// Stand-in for the engine's GameObject: holds components, tag, layer and active state; activation runs messages through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal string m_Scene;
		internal Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = false;
			if (components != null) foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_Scene = Engine.CurrentSceneForNewObjects;
			Engine.Register(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		/// <summary>
		/// This stub stores any string as the tag and turns null into "Untagged", whereas Unity
		/// throws for a tag that is not defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return m_Tag == t; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive) Engine.OnHierarchyActiveChanged(this, nowActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			if (type == typeof(RectTransform))
			{
				if (m_Transform is RectTransform) return m_Transform;
				return Transform.UpgradeToRect(this);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)a;
				// This stub adds only the first type named by RequireComponent; Unity also adds
				// the second and third types when they are given.
				Type t = rc.m_Type0;
				if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
			}
			Engine.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null && !(component is Object o && IsNullOrDead(o));
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T mine = GetComponent<T>();
			if (mine != null) return mine;
			foreach (Transform child in m_Transform.m_Children)
			{
				T r = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
				if (r != null) return r;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}
		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.m_GameObject.CollectInChildren(list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T r = t.m_GameObject.GetComponent<T>();
				if (r != null) return r;
			}
			return default(T);
		}

		public static GameObject Find(string name) { return Engine.FindGameObject(name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// For a tag that is not defined, this stub simply finds no match and returns null,
			// whereas Unity throws.
			foreach (GameObject go in Engine.AllGameObjects()) if (go.activeInHierarchy && go.m_Tag == tag) return go;
			return null;
		}
	}
}
