// Stand-in for NGUI's EventDelegate (the library cannot be had here): a callback, or a target and method name, kept in lists that controls run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCachedCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public bool isValid
	{
		get
		{
			if (mCachedCallback != null) return true;
			return (object)mTarget != null && mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public void Set(Callback call)
	{
		mCachedCallback = call;
		if (call != null)
		{
			mTarget = call.Target as MonoBehaviour;
			mMethodName = call.Method.Name;
		}
		else { mTarget = null; mMethodName = null; }
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	/// <summary>Runs the callback; false when it could not be run (no target, or target destroyed).</summary>
	public bool Execute()
	{
		// A copied delegate (Instantiate) keeps the callback of the original; its target was remapped, so it then runs by name.
		if (mCachedCallback != null && ((object)mTarget == null || ReferenceEquals(mCachedCallback.Target, mTarget)))
		{
			MonoBehaviour mb = mCachedCallback.Target as MonoBehaviour;
			if ((object)mb != null && mb == null) return false;
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
		if (method == null)
		{
			Debug.LogError(mTarget.GetType() + " has no method " + mMethodName + " for this event");
			return false;
		}
		try { method.Invoke(mTarget, null); }
		catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) return m;
		}
		return null;
	}

	public bool Equals(Callback call)
	{
		if (call == null) return false;
		if (mCachedCallback != null) return mCachedCallback.Equals(call);
		return call.Target == (object)mTarget && call.Method.Name == mMethodName;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback) return Equals((Callback)obj);
		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			if (ReferenceEquals(this, del)) return true;
			if (mCachedCallback != null && del.mCachedCallback != null) return mCachedCallback.Equals(del.mCachedCallback);
			return (object)mTarget == (object)del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mMethodName ?? "[delegate]";
	}

	/// <summary>Runs every delegate of the list in order.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(ev)) return;
		list.Add(ev);
	}
}
