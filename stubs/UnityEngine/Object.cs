// Stand-in for the engine's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour, ScriptableObject): real lifetime, messages and coroutines driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		internal bool m_Destroyed;
		internal int m_InstanceId = s_NextId++;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

		internal static bool IsNullOrDead(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool an = IsNullOrDead(a), bn = IsNullOrDead(b);
			if (an && bn) return true;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNullOrDead(o); }
		public override bool Equals(object other)
		{
			if (other == null) return IsNullOrDead(this);
			return ReferenceEquals(this, other);
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// --- static API ---
		public static void Destroy(Object obj) { if (!IsNullOrDead(obj)) Engine.DestroyAtEndOfFrame(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNullOrDead(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component c) go = c.gameObject;
			if (go == null) return;
			Transform root = go.transform.root;
			root.gameObject.m_DontDestroy = true;
			root.gameObject.m_Scene = "DontDestroyOnLoad";
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, position, rotation, true); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in Engine.FindAll(type, includeInactive)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindAll(typeof(T), includeInactive)) list.Add((T)o);
			return list.ToArray();
		}

		internal Object ShallowClone() { return (Object)MemberwiseClone(); }
		internal void NewIdentity() { m_InstanceId = s_NextId++; m_Destroyed = false; }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_EnabledCalled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.OnBehaviourEnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("StartCoroutine was given no IEnumerator.");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
			{
				Debug.LogError("StartCoroutine on '" + name + "': an inactive object runs no coroutine.");
				return null;
			}
			return Engine.StartCoroutine(this, routine, null);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutine(routine); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) Engine.StopCoroutine(c);
		}
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			so.name = "";
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}
	}
}
