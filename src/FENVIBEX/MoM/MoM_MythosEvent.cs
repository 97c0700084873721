/*
 * Wraps the PlayMaker FSM on the same GameObject as one queued Mythos event, carrying the Priority
 * and blocking flag that the mythos manager sorts and checks by. ExecuteEvent clears any earlier
 * error and sends BEGIN_MYTHOS. IsRunning is true only while the FSM has started and not finished
 * and no error is flagged.
 */
using FENVIBEX.Common;
using System;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MythosEvent : MonoBehaviour
	{
		PlayMakerFSM _fsm;

		[HideInInspector]
		public MythosEventModel Model;

		public int Priority;

		public bool BlocksMythosEvents;

		[NonSerialized]
		public bool ErrorOccurred;
		[NonSerialized]
		public string ErrorMessage;

		private void Awake()
		{
			_fsm = GetComponent<PlayMakerFSM>();
		}

		private void OnDestroy()
		{
			Model = null;
			_fsm = null;
		}

		public bool IsRunning
		{
			get
			{
				if (ErrorOccurred)
				{
					return false;
				}

				if (_fsm == null)
				{
					return false;
				}

				var fsm = _fsm.Fsm;
				if (fsm == null || fsm.Started == false || fsm.Finished == true)
				{
					return false;
				}

				return true;
			}
		}

		public void ExecuteEvent()
		{
			if (_fsm != null)
			{
				ErrorOccurred = false;
				_fsm.Fsm.Event("BEGIN_MYTHOS");
			}
		}

		public void EndEvent()
		{
			if (_fsm != null && _fsm.Fsm != null)
			{
				_fsm.Fsm.Stop();
			}
		}

		/// <summary>
		/// Flags an error when the active state has no outgoing transitions or its name contains
		/// FINISH in any letter case, which makes IsRunning report false.
		/// </summary>
		public void CheckForError()
		{
			var fsm = _fsm.Fsm;
			if (fsm == null)
			{
				return;
			}

			var state = fsm.ActiveState;
			if (state == null)
			{
				return;
			}

			if (state.Transitions == null || state.Transitions.Length == 0 || state.Name.ToUpper().Contains("FINISH"))
			{
				ErrorOccurred = true;
				ErrorMessage = string.Format("An error occurred. Skipping event... Fsm: {0}, ActiveState: {1}", _fsm.gameObject.name, state.Name);
			}
		}
	}
}
