/*
 * Relays clicks from the sibling UIEventTrigger to PlayMaker by broadcasting EventString to every
 * FSM, this object's own included. Start wires up the click handler and the broadcast target.
 * Clicks are ignored until IsEnabled is set to true, because _isEnabled starts false, and setting
 * IsEnabled also activates or deactivates the GameObject.
 */
using UnityEngine;

using HutongGames.PlayMaker;

/// <summary>
/// Forwards NGUI click events to the PlayMaker state machines as a broadcast event.
/// </summary>
[RequireComponent(typeof(UIEventTrigger))]
[RequireComponent(typeof(PlayMakerFSM))]
public class PlayMakerNGUIProxy : MonoBehaviour
{
	public string EventString;

	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}

		set
		{
			_isEnabled = value;
			gameObject.SetActive(value);
		}
	}

	private void Start()
	{
		_eventTrigger = GetComponent<UIEventTrigger>();
		_fsm = GetComponent<PlayMakerFSM>();

		_eventTrigger.onClick.Add(new EventDelegate(OnTriggerClicked));

		_eventTarget = new FsmEventTarget();
		_eventTarget.target = FsmEventTarget.EventTarget.BroadcastAll;
		_eventTarget.excludeSelf = false;
	}

	private void OnTriggerClicked()
	{
		if (!_isEnabled)
		{
			return;
		}

		if (_fsm != null && _eventTarget != null)
		{
			_fsm.Fsm.Event(_eventTarget, EventString);
		}
	}

	private FsmEventTarget _eventTarget;
	private UIEventTrigger _eventTrigger;
	private PlayMakerFSM _fsm;
	private bool _isEnabled;
}
