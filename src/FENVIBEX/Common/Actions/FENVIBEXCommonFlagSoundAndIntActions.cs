/*
 * Three PlayMaker state actions for FSMs. WaitForFlag checks a bool variable on entry and then
 * every frame, sending its event and finishing once the variable equals Value. PlaySound resolves
 * its clip to a SoundID once in Awake, then on entry plays either the clip itself or that id and
 * finishes straight away. TestInt compares two int variables with the chosen operator and sends
 * the true or the false event.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace FENVIBEX.Common.Actions
{
	/// <summary>
	/// Waits for a flag to be a specified value before sending an event.
	/// </summary>
	[ActionCategory("FENVIBEX Common")]
	public class WaitForFlag : FsmStateAction
	{
		[RequiredField]
		[UIHint( UIHint.Variable)]
		[Tooltip("The Bool variable to wait on.")]
		public FsmBool boolVariable;

		[Tooltip("Event to send if the Flag is true changes.")]
		[RequiredField]
		public FsmEvent EventToFire;

		public bool Value = true;

		public override void Reset()
		{
			boolVariable = null;
		}

		public override void OnEnter()
		{
			// An unset variable ends the action at once without sending EventToFire.
			if (boolVariable.IsNone)
			{
				Finish();
				return;
			}

			// Checking on entry as well means a flag that already matches fires in this same frame
			// instead of waiting for the first update.
			CheckVariable();
		}

		public override void OnUpdate()
		{
			CheckVariable();
		}

		private void CheckVariable()
		{
			if ( boolVariable.Value == this.Value)
			{
				Fsm.Event(EventToFire);
				Finish();
			}
		}
	}


	/// <summary>
	/// Plays a sound clip, either directly or through its sound id.
	/// </summary>
	[ActionCategory("FENVIBEX Common")]
	public class PlaySound : FsmStateAction
	{
		public AudioClip Clip;
		public bool LinkedClipOnly;
		private SoundID _id;


		public override void Awake()
		{
			// The id lookup runs once here, not on every play; with LinkedClipOnly the clip is
			// played directly, so no id is looked up.
			if ((Clip != null) && (!LinkedClipOnly))
			{
				var clipName = GetFormattedClipName(Clip);
				if (!string.IsNullOrEmpty(clipName))
				{
					_id = GetSoundID(clipName);
				}
				else
				{
					_id = SoundID.Invalid;
				}
			}

			base.Awake();
		}

		public override void Reset()
		{
			Clip = null;
			_id = SoundID.Invalid;
			base.Reset();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			if (Clip != null)
			{
				if (LinkedClipOnly)
				{
					AudioController.PlayFx(Clip);
				}
				else if (_id != SoundID.Invalid)
				{
					AudioController.PlaySound(_id);
				}
				else
				{
					Debug.LogWarning("No valid sound id to play");
				}
			}
			else
			{
				Debug.LogWarning("AudioClip is null.");
			}

			Finish();
		}

		public override string ErrorCheck()
		{
			if (Clip == null)
			{
				return "A valid Clip is required";
			}

			return base.ErrorCheck();
		}

		private static string GetFormattedClipName(AudioClip clip)
		{
			if (clip == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(clip.name))
			{
				return null;
			}

			// Drops the last underscore and what follows, e.g. "Door_01" gives "Door"; a name with
			// no underscore yields null, which Awake turns into SoundID.Invalid.
			var lastIndex = clip.name.LastIndexOf("_");
			if (lastIndex < 0)
			{
				return null;
			}

			return clip.name.Remove(lastIndex);
		}

		private static SoundID GetSoundID(string clipName)
		{
			if (string.IsNullOrEmpty(clipName))
			{
				return SoundID.Invalid;
			}

			// Substring match in declaration order: the first enum name containing the clip prefix
			// wins, and its position in the name list is cast to the id.
			var names = Enum.GetNames(typeof(SoundID));
			for (var i = 0; i < names.Length; i++)
			{
				if (names[i].Contains(clipName))
				{
					return ( SoundID ) i;
				}
			}

			return SoundID.Invalid;
		}
	}


	[ActionCategory("FENVIBEX Common")]
	public class TestInt : FsmStateAction
	{

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip( "Target variable to compare" )]
		public FsmInt LeftSide;

		public ConditionOperator Operator;

		[RequiredField]
		[Tooltip("Other variable")]
		public FsmInt RightSide;

		[RequiredField]
		[Tooltip("Event to fire when true")]
		public FsmEvent TrueEvent;

		[RequiredField]
		[Tooltip("Event to fire when false")]
		public FsmEvent FalseEvent;

		public override void OnEnter()
		{
			// When either side is missing, the true event is sent without comparing.
			if (LeftSide == null || RightSide == null)
			{
				Finish();
				Fsm.Event(TrueEvent);
				return;
			}

			Finish();

			var result = PerformIntCheck(Operator, LeftSide.Value, RightSide.Value);
			if (result)
			{
				Fsm.Event(TrueEvent);
				return;
			}
			
			Fsm.Event(FalseEvent);
		}

		private static bool PerformIntCheck(ConditionOperator op, int value1, int value2)
		{
			switch (op)
			{
				case ConditionOperator.EqualTo:
					return (value1 == value2);
				case ConditionOperator.GreaterThan:
					return (value1 > value2);
				case ConditionOperator.GreaterThanOrEqualTo:
					return (value1 >= value2);
				case ConditionOperator.LesserThan:
					return (value1 < value2);
				case ConditionOperator.LesserThanOrEqualTo:
					return (value1 <= value2);
			}
			// Any operator not handled above counts as false, so FalseEvent is sent.
			return false;
		}
	}
}
