// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listener lists that Invoke really runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		public abstract int GetPersistentEventCount();
		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();
		public UnityEvent() { }
		public void AddListener(UnityAction call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }
		public override int GetPersistentEventCount() { return 0; }
		public int ListenerCount { get { return m_Listeners.Count; } }
		public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }
		public override int GetPersistentEventCount() { return 0; }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		readonly List<UnityAction<T0, T1>> m_Listeners = new List<UnityAction<T0, T1>>();
		public UnityEvent() { }
		public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_Listeners.Remove(call); }
		public override void RemoveAllListeners() { m_Listeners.Clear(); }
		public override int GetPersistentEventCount() { return 0; }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in m_Listeners.ToArray()) a(arg0, arg1); }
	}
}
