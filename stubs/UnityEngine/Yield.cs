// Stand-in for the engine's yield instructions and async operations: waited on by Engine's coroutine runner.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// In Unity, AsyncOperation exposes a public completed event and a progress value. This stub
	/// exposes neither, so nothing outside the engine can subscribe to m_Completed.
	/// </summary>
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal float m_WaitUntil;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	/// <summary>An operation finished by the frame loop; subclasses override Tick to say when they are done.</summary>
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		internal bool m_RealIO;
		internal Action m_OnDone;
		Action<AsyncOperation> m_Completed;

		public bool isDone { get { return m_IsDone; } }
		public bool allowSceneActivation { get; set; } = true;

		internal AsyncOperation() { }
		internal AsyncOperation(Action onDone) { m_OnDone = onDone; Engine.AddOperation(this); }

		/// <summary>Called once a frame; true when the operation has finished.</summary>
		internal virtual bool Tick()
		{
			if (!allowSceneActivation) return false;
			return true;
		}

		internal void Complete()
		{
			if (m_IsDone) return;
			if (m_OnDone != null) { Action a = m_OnDone; m_OnDone = null; a(); }
			m_IsDone = true;
			if (m_Completed != null) { Action<AsyncOperation> c = m_Completed; m_Completed = null; c(this); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal Func<Object> m_Load;
		internal ResourceRequest(Func<Object> load) { m_Load = load; Engine.AddOperation(this); }
		internal override bool Tick() { if (m_Load != null) { m_Asset = m_Load(); m_Load = null; } return true; }
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleRequest : ResourceRequest
	{
		internal AssetBundleRequest(Func<Object> load) : base(load) { }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		Func<AssetBundle> m_Load;
		internal AssetBundleCreateRequest(Func<AssetBundle> load) { m_Load = load; Engine.AddOperation(this); }
		internal override bool Tick() { if (m_Load != null) { m_Bundle = m_Load(); m_Load = null; } return true; }
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
