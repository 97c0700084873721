// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listener lists that Invoke really runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();
		public UnityEvent() { }
		public void AddListener(UnityAction call) { m_Listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
		public UnityEvent() { }
		/// <summary>
		/// This stub has no AddListener, so Invoke calls nothing; Unity's UnityEvent&lt;T0&gt;
		/// provides AddListener.
		/// </summary>
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0); }
	}
}
