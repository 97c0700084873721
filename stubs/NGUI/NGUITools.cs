// Stand-in for NGUI's NGUITools, NGUIMath and RealTime helpers (the library cannot be had here): real work on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Makes a new child of the parent (a copy of the prefab, or an empty object), placed at the parent's origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject();
		if (prefab != null) go.name = prefab.name;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}
}

public static class NGUIMath
{
	/// <summary>Moves 'from' toward 'to' as a spring of the given strength would in deltaTime (exponential approach).</summary>
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>The fraction of the remaining distance covered in deltaTime.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		if (deltaTime <= 0f) return 0f;
		return 1f - Mathf.Exp(-strength * deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>Decays the velocity exponentially over deltaTime and returns the distance covered meanwhile.</summary>
	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		if (deltaTime <= 0f || strength <= 0f) return Vector2.zero;
		float decay = Mathf.Exp(-strength * deltaTime);
		Vector2 offset = velocity * ((1f - decay) / strength);
		velocity = velocity * decay;
		return offset;
	}
}

/// <summary>Time that ignores the time scale.</summary>
public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>Delivers NGUI's by-name messages (OnClick, OnPress, OnLocalize, ...) through reflection.</summary>
public static class NGUIMessage
{
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static MethodInfo Find(Type type, string name, bool withParam)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(Flags))
			{
				if (m.Name != name) continue;
				int n = m.GetParameters().Length;
				if (withParam ? n == 1 : n == 0) return m;
			}
		}
		return null;
	}

	/// <summary>Calls the method on one behaviour; returns true when it had one.</summary>
	public static bool Invoke(MonoBehaviour mb, string name, object param, bool withParam)
	{
		if (mb == null) return false;
		MethodInfo m = Find(mb.GetType(), name, withParam);
		if (m == null && withParam) m = Find(mb.GetType(), name, false);
		if (m == null) return false;
		try { m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { param } : null); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		return true;
	}

	/// <summary>Sends the message to every enabled MonoBehaviour of the object.</summary>
	public static bool Send(GameObject go, string name) { return Send(go, name, null, false); }

	public static bool Send(GameObject go, string name, object param) { return Send(go, name, param, true); }

	static bool Send(GameObject go, string name, object param, bool withParam)
	{
		if (go == null) return false;
		bool any = false;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null || !mb.enabled) continue;
			if (Invoke(mb, name, param, withParam)) any = true;
		}
		return any;
	}

	/// <summary>Sends the message to every enabled MonoBehaviour in an active object.</summary>
	public static void Broadcast(string name, object param, bool withParam)
	{
		MonoBehaviour[] all = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
		foreach (MonoBehaviour mb in all)
		{
			if (mb == null || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
			Invoke(mb, name, param, withParam);
		}
	}
}
