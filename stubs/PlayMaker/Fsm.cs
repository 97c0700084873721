// Stand-in for PlayMaker's state machine core (the library cannot be had here): states, actions, transitions and events run for real.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// The base of every action. Entering its state calls OnEnter; OnUpdate runs each
	/// frame until Finish is called; OnExit runs when the state is left.
	/// </summary>
	[Serializable]
	public abstract class FsmStateAction
	{
		private bool enabled = true;

		public bool Enabled { get { return enabled; } set { enabled = value; } }
		/// <summary>True once the action has called Finish in the current visit of its state.</summary>
		public bool Finished { get; internal set; }

		public Fsm Fsm { get; internal set; }
		public FsmState State { get; internal set; }
		/// <summary>The game object that owns the FSM.</summary>
		public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }

		public virtual void Init(FsmState state)
		{
			State = state;
			Fsm = state != null ? state.Fsm : null;
		}

		/// <summary>Sets the defaults of the fields (called when the action is made).</summary>
		public virtual void Reset() { }
		/// <summary>Called once, when the FSM is initialised.</summary>
		public virtual void Awake() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }
		/// <summary>Returns a description of what is wrong with the setup, or an empty string.</summary>
		public virtual string ErrorCheck() { return ""; }

		/// <summary>Marks the action as done; when every action of the state is done, FINISHED fires.</summary>
		public void Finish()
		{
			Finished = true;
		}
	}

	/// <summary>A move to another state when an event arrives.</summary>
	[Serializable]
	public class FsmTransition
	{
		public FsmEvent FsmEvent { get; set; }
		public string ToState { get; set; }

		public FsmTransition() { }
		public FsmTransition(string eventName, string toState)
		{
			FsmEvent = FsmEvent.GetFsmEvent(eventName);
			ToState = toState;
		}
	}

	/// <summary>A named state: its actions and its outgoing transitions.</summary>
	[Serializable]
	public class FsmState
	{
		private FsmStateAction[] actions = new FsmStateAction[0];
		private FsmTransition[] transitions = new FsmTransition[0];

		public string Name { get; set; }
		public Fsm Fsm { get; internal set; }
		public FsmStateAction[] Actions { get { return actions; } set { actions = value ?? new FsmStateAction[0]; } }
		public FsmTransition[] Transitions { get { return transitions; } set { transitions = value ?? new FsmTransition[0]; } }

		/// <summary>Set once FINISHED has been fired in the current visit, so it fires only once.</summary>
		internal bool FinishedFired;

		public FsmState(Fsm fsm) { Fsm = fsm; }

		internal bool AllActionsFinished()
		{
			for (int i = 0; i < actions.Length; i++)
			{
				if (actions[i] != null && actions[i].Enabled && !actions[i].Finished) return false;
			}
			return true;
		}

		public override string ToString() { return Name; }
	}

	/// <summary>An event sent after a delay of simulated time; see Fsm.DelayedEvent.</summary>
	public class DelayedEvent
	{
		private readonly Fsm fsm;
		private readonly FsmEvent fsmEvent;
		private float timer;

		public float Delay { get; private set; }
		public bool Finished { get; private set; }

		public DelayedEvent(Fsm fsm, FsmEvent fsmEvent, float delay)
		{
			this.fsm = fsm;
			this.fsmEvent = fsmEvent;
			Delay = delay;
		}

		/// <summary>True when the event has gone out (or there is no event to wait for).</summary>
		public static bool WasSent(DelayedEvent delayedEvent)
		{
			return delayedEvent == null || delayedEvent.Finished;
		}

		internal void Update(float deltaTime)
		{
			if (Finished) return;
			timer += deltaTime;
			if (timer >= Delay)
			{
				Finished = true;
				fsm.Event(fsmEvent);
			}
		}
	}

	/// <summary>
	/// A finite-state machine: named states with actions, transitions (per state and global),
	/// variables, and the active state. PlayMakerFSM drives it each frame; RunFSM-style actions
	/// drive their sub-machines.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(FsmJsonConverter))]
	public class Fsm
	{
		/// <summary>Transitions taken within one call chain before the machine is judged to loop forever.</summary>
		public const int MaxLoopCount = 1000;

		private FsmState[] states = new FsmState[0];
		private FsmTransition[] globalTransitions = new FsmTransition[0];
		private FsmVariables variables = new FsmVariables();
		private readonly List<DelayedEvent> delayedEvents = new List<DelayedEvent>();
		private bool initialized;
		private int loopCount;
		private int eventDepth;
		private bool exiting;

		public string Name { get; set; }
		/// <summary>The component that runs the machine (for sub-machines, the host's component).</summary>
		public MonoBehaviour Owner { get; set; }
		public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
		/// <summary>The machine that runs this one through a RunFSM action, if any.</summary>
		public Fsm Host { get; set; }

		public FsmState[] States { get { return states; } set { states = value ?? new FsmState[0]; initialized = false; } }
		public FsmTransition[] GlobalTransitions { get { return globalTransitions; } set { globalTransitions = value ?? new FsmTransition[0]; } }
		public FsmVariables Variables { get { return variables; } set { variables = value ?? new FsmVariables(); } }

		/// <summary>The name of the state entered by Start.</summary>
		public string StartState { get; set; }
		public FsmState ActiveState { get; private set; }
		public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }

		public bool Started { get; private set; }
		public bool Finished { get; private set; }
		/// <summary>When set, OnEnable starts a running machine again from its start state.</summary>
		public bool RestartOnEnable { get; set; }

		public Fsm() { Name = "FSM"; }

		public FsmState GetState(string stateName)
		{
			for (int i = 0; i < states.Length; i++)
			{
				if (states[i] != null && states[i].Name == stateName) return states[i];
			}
			return null;
		}

		/// <summary>Links states and actions to this machine and wakes the actions once.</summary>
		public void Init(MonoBehaviour owner)
		{
			if (owner != null) Owner = owner;
			InitData();
		}

		internal void InitData()
		{
			if (initialized) return;
			initialized = true;
			foreach (FsmState state in states)
			{
				if (state == null) continue;
				state.Fsm = this;
				foreach (FsmStateAction action in state.Actions)
				{
					if (action != null) action.Init(state);
				}
			}
			foreach (FsmState state in states)
			{
				if (state == null) continue;
				foreach (FsmStateAction action in state.Actions)
				{
					if (action == null) continue;
					try
					{
						action.Awake();
					}
					catch (Exception e)
					{
						Debug.LogError("PlayMaker: " + action.GetType().Name + ".Awake failed in " + Name + ": " + e);
					}
				}
			}
		}

		/// <summary>Starts the machine in its start state (the first state when none is set).</summary>
		public void Start()
		{
			InitData();
			Started = true;
			Finished = false;
			ActiveState = null;
			FsmState start = !string.IsNullOrEmpty(StartState) ? GetState(StartState) : null;
			if (start == null && states.Length > 0) start = states[0];
			if (start == null) return;
			loopCount = 0;
			EnterState(start);
		}

		/// <summary>Leaves the active state and stops; the machine counts as finished until started again.</summary>
		public void Stop()
		{
			if (ActiveState != null)
			{
				ExitState(ActiveState);
			}
			ActiveState = null;
			Started = false;
			Finished = true;
			delayedEvents.Clear();
		}

		/// <summary>Called when the owner is enabled again: restarts a running machine if RestartOnEnable is set.</summary>
		public void OnEnable()
		{
			if (RestartOnEnable && Started)
			{
				Stop();
				Start();
			}
		}

		/// <summary>One frame: delayed events, then OnUpdate of each unfinished action.</summary>
		public void Update()
		{
			if (!Started || Finished || ActiveState == null) return;
			loopCount = 0;

			if (delayedEvents.Count > 0)
			{
				float dt = Time.deltaTime;
				foreach (DelayedEvent delayed in delayedEvents.ToArray())
				{
					delayed.Update(dt);
				}
				delayedEvents.RemoveAll(d => d.Finished);
				if (ActiveState == null) return;
			}

			RunActions(ActiveState, a => a.OnUpdate());
		}

		private void RunActions(FsmState state, Action<FsmStateAction> call)
		{
			foreach (FsmStateAction action in state.Actions)
			{
				if (action == null || !action.Enabled || action.Finished) continue;
				call(action);
				if (ActiveState != state) return;
			}
			CheckFinished(state);
		}

		private void CheckFinished(FsmState state)
		{
			if (ActiveState == state && !state.FinishedFired && state.AllActionsFinished())
			{
				state.FinishedFired = true;
				Event(FsmEvent.Finished);
			}
		}

		/// <summary>Sends an event to this machine: the active state's transition, else a global one, is followed.</summary>
		public void Event(FsmEvent fsmEvent)
		{
			ProcessEvent(fsmEvent);
		}

		public void Event(string fsmEventName)
		{
			if (string.IsNullOrEmpty(fsmEventName)) return;
			ProcessEvent(FsmEvent.GetFsmEvent(fsmEventName));
		}

		public void Event(FsmEventTarget eventTarget, string fsmEventName)
		{
			if (string.IsNullOrEmpty(fsmEventName)) return;
			Event(eventTarget, FsmEvent.GetFsmEvent(fsmEventName));
		}

		/// <summary>Sends the event where the target says: self, a game object's machines, a named machine, the host, or all.</summary>
		public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent)
		{
			if (fsmEvent == null) return;
			if (eventTarget == null)
			{
				Event(fsmEvent);
				return;
			}
			switch (eventTarget.target)
			{
				case FsmEventTarget.EventTarget.Self:
					Event(fsmEvent);
					break;
				case FsmEventTarget.EventTarget.HostFSM:
					if (Host != null) Host.Event(fsmEvent);
					break;
				case FsmEventTarget.EventTarget.SubFSMs:
					foreach (Fsm sub in SubFsms.ToArray()) sub.Event(fsmEvent);
					break;
				case FsmEventTarget.EventTarget.FSMComponent:
					if (eventTarget.fsmComponent != null) eventTarget.fsmComponent.Fsm.Event(fsmEvent);
					break;
				case FsmEventTarget.EventTarget.BroadcastAll:
					bool excludeSelf = eventTarget.excludeSelf != null && eventTarget.excludeSelf.Value;
					foreach (PlayMakerFSM fsmComp in PlayMakerFSM.FsmList.ToArray())
					{
						if (fsmComp == null || fsmComp.Fsm == null) continue;
						if (excludeSelf && fsmComp.Fsm == this) continue;
						fsmComp.Fsm.Event(fsmEvent);
					}
					break;
				case FsmEventTarget.EventTarget.GameObject:
				case FsmEventTarget.EventTarget.GameObjectFSM:
					GameObject go = ResolveOwnerDefault(eventTarget.gameObject);
					if (go == null) return;
					bool children = eventTarget.sendToChildren != null && eventTarget.sendToChildren.Value;
					PlayMakerFSM[] comps = children ? go.GetComponentsInChildren<PlayMakerFSM>() : go.GetComponents<PlayMakerFSM>();
					string fsmName = eventTarget.fsmName != null ? eventTarget.fsmName.Value : null;
					foreach (PlayMakerFSM fsmComp in comps)
					{
						if (fsmComp == null) continue;
						if (eventTarget.target == FsmEventTarget.EventTarget.GameObjectFSM && fsmComp.FsmName != fsmName) continue;
						fsmComp.Fsm.Event(fsmEvent);
					}
					break;
			}
		}

		private GameObject ResolveOwnerDefault(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null || ownerDefault.OwnerOption == FsmOwnerDefault.OwnerDefaultOption.UseOwner)
				return GameObject;
			return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
		}

		/// <summary>Machines run by RunFSM actions of this one, so SubFSMs targets reach them.</summary>
		internal readonly List<Fsm> SubFsms = new List<Fsm>();

		/// <summary>Handles an event at once; returns true when a transition was taken.</summary>
		public bool ProcessEvent(FsmEvent fsmEvent)
		{
			// Events sent from OnExit while a state is being left are dropped.
			if (fsmEvent == null || !Started || Finished || exiting) return false;

			FsmTransition transition = null;
			if (ActiveState != null)
			{
				transition = FindTransition(ActiveState.Transitions, fsmEvent);
			}
			if (transition == null)
			{
				transition = FindTransition(globalTransitions, fsmEvent);
			}
			if (transition == null) return false;

			FsmState to = GetState(transition.ToState);
			if (to == null)
			{
				Debug.LogError("PlayMaker: " + Name + ": transition " + fsmEvent.Name + " goes to missing state " + transition.ToState);
				return false;
			}

			if (++loopCount > MaxLoopCount)
			{
				Debug.LogError("PlayMaker: " + Name + ": more than " + MaxLoopCount + " transitions at once (endless loop?); stopping.");
				Stop();
				return false;
			}

			eventDepth++;
			try
			{
				SwitchState(to);
			}
			finally
			{
				eventDepth--;
				if (eventDepth == 0) loopCount = 0;
			}
			return true;
		}

		private static FsmTransition FindTransition(FsmTransition[] list, FsmEvent fsmEvent)
		{
			if (list == null) return null;
			for (int i = 0; i < list.Length; i++)
			{
				FsmTransition t = list[i];
				if (t != null && t.FsmEvent != null && t.FsmEvent.Name == fsmEvent.Name) return t;
			}
			return null;
		}

		/// <summary>Sends the event after the delay (simulated time, counted in Update). Killed when the state is left.</summary>
		public DelayedEvent DelayedEvent(FsmEvent fsmEvent, float delay)
		{
			DelayedEvent delayed = new DelayedEvent(this, fsmEvent, delay);
			delayedEvents.Add(delayed);
			return delayed;
		}

		private void SwitchState(FsmState to)
		{
			if (ActiveState != null)
			{
				ExitState(ActiveState);
			}
			EnterState(to);
		}

		private void ExitState(FsmState state)
		{
			delayedEvents.Clear();
			ActiveState = null;
			exiting = true;
			try
			{
				foreach (FsmStateAction action in state.Actions)
				{
					if (action == null || !action.Enabled) continue;
					action.OnExit();
				}
			}
			finally
			{
				exiting = false;
			}
		}

		private void EnterState(FsmState state)
		{
			ActiveState = state;
			state.FinishedFired = false;
			foreach (FsmStateAction action in state.Actions)
			{
				if (action == null) continue;
				action.Finished = false;
			}
			foreach (FsmStateAction action in state.Actions)
			{
				if (action == null || !action.Enabled) continue;
				action.OnEnter();
				// An event sent from OnEnter has already moved the machine on.
				if (ActiveState != state) return;
			}
			CheckFinished(state);
		}

		public override string ToString() { return Name; }
	}
}
