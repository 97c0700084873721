// Stand-in for PlayMaker's built-in actions that the game subclasses (the library cannot be had here): each does what its name says.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>Sends sendEvent and stores true when every bool is true; otherwise stores false.</summary>
	[ActionCategory("Logic")]
	public class BoolAllTrue : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmBool[] boolVariables;
		public FsmEvent sendEvent;
		[UIHint(UIHint.Variable)]
		public FsmBool storeResult;
		public bool everyFrame;

		public override void Reset()
		{
			boolVariables = null;
			sendEvent = null;
			storeResult = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoAllTrue();
			if (!everyFrame) Finish();
		}

		public override void OnUpdate()
		{
			DoAllTrue();
		}

		private void DoAllTrue()
		{
			if (boolVariables == null || boolVariables.Length == 0) return;
			bool allTrue = true;
			for (int i = 0; i < boolVariables.Length; i++)
			{
				if (boolVariables[i] == null || !boolVariables[i].Value)
				{
					allTrue = false;
					break;
				}
			}
			if (storeResult != null) storeResult.Value = allTrue;
			if (allTrue) Fsm.Event(sendEvent);
		}
	}

	/// <summary>Stops the FSM; a RunFSM action running it then sees it as finished.</summary>
	[ActionCategory("StateMachine")]
	public class FinishFSM : FsmStateAction
	{
		public override void OnEnter()
		{
			Fsm.Stop();
		}
	}

	internal static class RandomEventSending
	{
		/// <summary>Sends the event and finishes the action, or, with a delay, sends it later.</summary>
		internal static DelayedEvent SendNowOrLater(FsmStateAction action, FsmEvent chosen, FsmFloat delay)
		{
			float seconds = delay != null ? delay.Value : 0f;
			if (seconds >= 0.001f) return action.Fsm.DelayedEvent(chosen, seconds);
			action.Fsm.Event(chosen);
			action.Finish();
			return null;
		}
	}

	/// <summary>After an optional delay, takes one of the active state's transitions at random.</summary>
	[ActionCategory("StateMachine")]
	public class RandomEvent : FsmStateAction
	{
		[HasFloatSlider(0, 10)]
		public FsmFloat delay;
		public FsmBool noRepeat;

		private DelayedEvent delayedEvent;
		private int lastIndex = -1;

		public override void Reset()
		{
			delay = null;
			noRepeat = false;
		}

		public override void OnEnter()
		{
			FsmTransition[] transitions = State != null ? State.Transitions : null;
			if (transitions == null || transitions.Length == 0)
			{
				Finish();
				return;
			}
			int index = UnityEngine.Random.Range(0, transitions.Length);
			if (noRepeat != null && noRepeat.Value && transitions.Length > 1)
			{
				while (index == lastIndex) index = UnityEngine.Random.Range(0, transitions.Length);
			}
			lastIndex = index;
			FsmEvent chosen = transitions[index].FsmEvent;
			delayedEvent = RandomEventSending.SendNowOrLater(this, chosen, delay);
		}

		public override void OnUpdate()
		{
			if (DelayedEvent.WasSent(delayedEvent)) Finish();
		}
	}

	/// <summary>Picks an int in [min, max) (or [min, max] when inclusiveMax) and stores it.</summary>
	[ActionCategory("Math")]
	public class RandomInt : FsmStateAction
	{
		[RequiredField]
		public FsmInt min;
		[RequiredField]
		public FsmInt max;
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmInt storeResult;
		public bool inclusiveMax;
		public FsmBool noRepeat;

		private int lastValue = int.MinValue;

		public override void Reset()
		{
			min = 0;
			max = 100;
			storeResult = null;
			inclusiveMax = false;
			noRepeat = true;
		}

		public override void OnEnter()
		{
			int low = min != null ? min.Value : 0;
			int high = (max != null ? max.Value : 0) + (inclusiveMax ? 1 : 0);
			int value = low < high ? UnityEngine.Random.Range(low, high) : low;
			if (noRepeat != null && noRepeat.Value && high - low > 1)
			{
				while (value == lastValue) value = UnityEngine.Random.Range(low, high);
			}
			lastValue = value;
			if (storeResult != null) storeResult.Value = value;
			Finish();
		}
	}

	/// <summary>Sends one of the events at random, weighted, after an optional delay.</summary>
	[ActionCategory("StateMachine")]
	public class SendRandomEvent : FsmStateAction
	{
		public FsmEvent[] events;
		[HasFloatSlider(0, 1)]
		public FsmFloat[] weights;
		public FsmFloat delay;

		private DelayedEvent delayedEvent;

		public override void Reset()
		{
			events = new FsmEvent[3];
			weights = new FsmFloat[] { 1, 1, 1 };
			delay = null;
		}

		public override void OnEnter()
		{
			FsmEvent chosen = Pick();
			if (chosen == null)
			{
				Finish();
				return;
			}
			delayedEvent = RandomEventSending.SendNowOrLater(this, chosen, delay);
		}

		public override void OnUpdate()
		{
			if (DelayedEvent.WasSent(delayedEvent)) Finish();
		}

		private FsmEvent Pick()
		{
			if (events == null || events.Length == 0) return null;
			float total = 0f;
			for (int i = 0; i < events.Length; i++)
			{
				if (events[i] != null) total += Weight(i);
			}
			if (total <= 0f) return null;
			float roll = UnityEngine.Random.value * total;
			FsmEvent last = null;
			for (int i = 0; i < events.Length; i++)
			{
				if (events[i] == null) continue;
				last = events[i];
				roll -= Weight(i);
				if (roll < 0f) return events[i];
			}
			return last;
		}

		private float Weight(int i)
		{
			if (weights == null || i >= weights.Length || weights[i] == null) return 1f;
			return Mathf.Max(0f, weights[i].Value);
		}
	}
}

namespace HutongGames.PlayMaker
{
	/// <summary>An override of one variable of a template's FSM: the variable's name and the value given to it.</summary>
	[Serializable]
	public class FsmVarOverride
	{
		public string name;
		public NamedVariable value;

		internal object snapshot;
	}

	/// <summary>The template a RunFSM-style action copies, and the variable values it gives to the copy.</summary>
	[Serializable]
	public class FsmTemplateControl
	{
		public FsmTemplate fsmTemplate;
		public FsmVarOverride[] fsmVarOverrides = new FsmVarOverride[0];

		/// <summary>Reads the current value of each override (values given by variables change).</summary>
		public void UpdateValues()
		{
			if (fsmVarOverrides == null) return;
			foreach (FsmVarOverride o in fsmVarOverrides)
			{
				if (o != null && o.value != null) o.snapshot = o.value.RawValue;
			}
		}

		/// <summary>Writes the override values into the same-named variables of the given machine.</summary>
		public void ApplyOverrides(Fsm fsm)
		{
			if (fsm == null || fsmVarOverrides == null) return;
			foreach (FsmVarOverride o in fsmVarOverrides)
			{
				if (o == null || string.IsNullOrEmpty(o.name)) continue;
				NamedVariable target = fsm.Variables.GetVariable(o.name);
				if (target == null) continue;
				object value = o.snapshot ?? (o.value != null ? o.value.RawValue : null);
				target.RawValue = value;
			}
		}

		/// <summary>A fresh copy of the template's machine, or null without a template.</summary>
		public Fsm InstantiateFsm()
		{
			if (fsmTemplate == null || fsmTemplate.fsm == null) return null;
			return FsmCopier.Copy(fsmTemplate.fsm);
		}
	}

	/// <summary>
	/// Base of actions that run another machine inside their state: the sub-machine is updated with
	/// the host and stopped when the state is left.
	/// </summary>
	public abstract class RunFSMAction : FsmStateAction
	{
		protected Fsm runFsm;

		public override void Reset()
		{
			runFsm = null;
		}

		public override void OnUpdate()
		{
			if (runFsm == null)
			{
				Finish();
				return;
			}
			runFsm.Update();
			CheckIfFinished();
		}

		public override void OnExit()
		{
			if (runFsm != null && runFsm.Started) runFsm.Stop();
		}

		/// <summary>Finishes the action once the sub-machine has finished.</summary>
		protected virtual void CheckIfFinished()
		{
			if (runFsm == null || runFsm.Finished) Finish();
		}

		/// <summary>Links a sub-machine to this action's machine and owner.</summary>
		protected void AttachSubFsm(Fsm sub)
		{
			if (runFsm != null && Fsm != null) Fsm.SubFsms.Remove(runFsm);
			runFsm = sub;
			if (sub == null) return;
			sub.Host = Fsm;
			if (Fsm != null)
			{
				sub.Init(Fsm.Owner);
				Fsm.SubFsms.Add(sub);
			}
		}
	}

	/// <summary>Makes a copy of a template's machine on Awake for its subclass to run; finishEvent is the event sent when it is done.</summary>
	[ActionCategory("StateMachine")]
	public class RunFSM : RunFSMAction
	{
		public FsmTemplateControl fsmTemplateControl = new FsmTemplateControl();
		public FsmEvent finishEvent;

		public override void Reset()
		{
			base.Reset();
			fsmTemplateControl = new FsmTemplateControl();
			finishEvent = null;
		}

		public override void Awake()
		{
			if (fsmTemplateControl != null && fsmTemplateControl.fsmTemplate != null)
			{
				AttachSubFsm(fsmTemplateControl.InstantiateFsm());
			}
		}

	}
}
