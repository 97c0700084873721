/*
 * Drives the buttons under a message in one of four layouts (next only, confirm and cancel,
 * multiple choice, or a challenge counter) and turns clicks into events. Each Initialize method
 * first hides every button and re-subscribes confirm and cancel, then wires its own buttons,
 * activates the object and repositions the grid. Clicks are ignored until the half-second wait
 * started by StartInputDelay has set the input flag. A result click clears the flag, so further
 * clicks do nothing until StartInputDelay runs again. Increase and decrease clicks leave input on
 * and only change a running sum.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_MessageButtonController : MonoBehaviour
	{
		public delegate void MessageProgressDelegate();
		public event MessageProgressDelegate MessageProgress;

		public delegate void MessageResultDelegate(bool confirmed);
		public event MessageResultDelegate MessageResult;

		public delegate void MessageMultipleChoiceResultDelegate(int index);
		public event MessageMultipleChoiceResultDelegate MessageMultipleChoiceResult;

		public delegate void MessageChallengeResultDelegate();
		public event MessageChallengeResultDelegate MessageChallengeResult;

		public delegate void MessageChallengeValueChangedDelegate(int delta);
		public event MessageChallengeValueChangedDelegate MessageChallengeValueChanged;


		[SerializeField] private GameViewButton _buttonCancel;
		[SerializeField] private GameViewButton _buttonConfirm;
		[SerializeField] private GameViewButton _buttonNext;

		[SerializeField] private GameObject _challengeButtonsParent;
		[SerializeField] private GameViewButton _buttonIncrease;
		[SerializeField] private GameViewButton _buttonDecrease;
		[SerializeField] private GameViewButton _buttonConfirmChallenge;
		[SerializeField] private UILabel _labelChallengeValue;

		/// <summary>
		/// Choice buttons matched by position to the items array; the index reported on a click is
		/// the button's index here.
		/// </summary>
		[SerializeField] private GameViewButton[] _linkedButtons;
		[SerializeField] private GameViewButton _buttonCancelMultipleChoice;

		[SerializeField] private GameObject _continueButtonParent;

		[SerializeField] private UIGrid _grid;

		/// <summary>
		/// Counter shown in the challenge label, kept between 0 and 99 and reset to 0 by
		/// InitializeChallenge.
		/// </summary>
		private int _sum;
		/// <summary>
		/// Within this class only CoroutineDelayInput sets this true, and every click handler
		/// checks it first.
		/// </summary>
		public bool _inputEnabled;
		private Coroutine _coroutineInputDelay;

		private void Awake()
		{
			Register();

			if (_grid == null)
			{
				_grid = GetComponent<UIGrid>();
			}
		}

		private void OnDestroy()
		{
			Unregister();
		}


		/// <summary>
		/// Stops any pending delay first so an earlier one cannot enable input at a different
		/// moment; input stays off for 0.5 seconds from this call.
		/// </summary>
		public void StartInputDelay()
		{
			StopInputDelay();

			_coroutineInputDelay = StartCoroutine(CoroutineDelayInput());
		}

		public void StopInputDelay()
		{
			if (_coroutineInputDelay != null)
			{
				StopCoroutine(_coroutineInputDelay);
				_coroutineInputDelay = null;
			}
		}


		/// <summary>
		/// The Next handler is added here rather than in Register, with a removal first so repeated
		/// calls don't stack it.
		/// </summary>
		public void InitializeEmpty()
		{
			InitializeButtonController();

			if (_buttonNext != null)
			{
				_buttonNext.gameObject.SetActive(true);
				_buttonNext.Clicked -= OnNextClicked;
				_buttonNext.Clicked += OnNextClicked;
			}
			if (_continueButtonParent != null)
			{
				_continueButtonParent.SetActive(true);
			}

			SetNextButtonVisibility(true, true);

			gameObject.SetActive(true);

			if (_grid != null)
			{
				_grid.Reposition();
			}
		}

		public void InitializeConfirmCancel(ConfirmCancelLocalization popupLocalization)
		{
			InitializeButtonController();

			if (_buttonConfirm != null)
			{
				_buttonConfirm.SetLocalization(popupLocalization.ConfirmLocalization);
				_buttonConfirm.gameObject.SetActive(true);
			}


			if (_buttonCancel != null)
			{
				_buttonCancel.SetLocalization(popupLocalization.CancelLocalization);
				_buttonCancel.gameObject.SetActive(true);
			}			

			gameObject.SetActive(true);

			if (_grid != null)
			{
				_grid.Reposition();
			}
		}

		public void InitializeMultipleChoice(MessageChoiceItem[] items, MessageChoiceItem cancelChoice)
		{
			// With no buttons or no items the method returns before hiding anything, so the
			// previous layout stays visible.
			if (_linkedButtons == null || items == null)
			{
				return;
			}

			InitializeButtonController();

			// Extra items are only logged; the loop below shows at most the first
			// _linkedButtons.Length of them.
			if (items.Length > _linkedButtons.Length)
			{
				Debug.LogWarning("There are too many choices for this Message!");
			}

			MessageChoiceItemWithFlag itemAsWithFlag = null;
			for (int i = 0; i < _linkedButtons.Length; ++i)
			{
				if (i >= items.Length)
				{
					break;
				}

				if (_linkedButtons[i] != null)
				{
					itemAsWithFlag = (items[i] as MessageChoiceItemWithFlag);
					// Plain items are always shown; a flagged item is shown only when its Value is
					// true. A skipped item leaves its button hidden by HideAll but keeps indexes
					// aligned, e.g. skipping item 1 of 3 still reports item 2 as index 2.
					if ((itemAsWithFlag == null || itemAsWithFlag.Value) == false)
					{
						continue;
					}

					_linkedButtons[i].Clicked -= OnMultipleChoiceClicked;
					_linkedButtons[i].Clicked += OnMultipleChoiceClicked;
					_linkedButtons[i].SetLocalization(items[i].Localization);
					_linkedButtons[i].gameObject.SetActive(true);

				}
			}

			if (_buttonCancelMultipleChoice != null)
			{
				// The cancel choice button appears only when a cancel choice with an event is
				// supplied.
				if (cancelChoice == null || cancelChoice.Event == null)
				{
					_buttonCancelMultipleChoice.gameObject.SetActive(false);
				}
				else
				{
					_buttonCancelMultipleChoice.SetLocalization(cancelChoice.Localization);
					_buttonCancelMultipleChoice.gameObject.SetActive(true);
					_buttonCancelMultipleChoice.Clicked -= OnCancelClicked;
					_buttonCancelMultipleChoice.Clicked += OnCancelClicked;
				}
			}

			gameObject.SetActive(true);

			if (_grid != null)
			{
				_grid.Reposition();
			}
		}
		public void InitializeChallenge()
		{
			if (_linkedButtons == null)
			{
				return;
			}

			InitializeButtonController();

			// No removal is needed first: InitializeButtonController just ran Unregister, which
			// removed these handlers.
			if (_buttonConfirmChallenge != null)
			{
				_buttonConfirmChallenge.Clicked += OnChallengeResultClicked;
			}

			if (_buttonIncrease != null)
			{
				_buttonIncrease.Clicked += OnIncreaseClicked;
			}

			if (_buttonDecrease != null)
			{
				_buttonDecrease.Clicked += OnDecreaseClicked;
			}

			if (_challengeButtonsParent != null)
			{
				_challengeButtonsParent.gameObject.SetActive(true);
			}

			_sum = 0;
			if (_labelChallengeValue != null)
			{
				// Activates the label's parent object so the value is visible, then shows the
				// reset sum of 0.
				_labelChallengeValue.gameObject.transform.parent.gameObject.SetActive(true);
				_labelChallengeValue.text = _sum.ToString();
			}

			gameObject.SetActive(true);

			if (_grid != null)
			{
				_grid.Reposition();
			}
		}


		/// <summary>
		/// Hides every button group; it also removes the choice and choice-cancel handlers, leaving
		/// the others to Unregister.
		/// </summary>
		public void HideAll()
		{
			if (_buttonCancel != null)
			{
				_buttonCancel.gameObject.SetActive(false);
			}
			if (_buttonConfirm != null)
			{
				_buttonConfirm.gameObject.SetActive(false);
			}
			SetNextButtonVisibility(false, false);

			if (_linkedButtons != null)
			{
				for (int i = 0; i < _linkedButtons.Length; ++i)
				{
					if (_linkedButtons[i] != null)
					{
						_linkedButtons[i].Clicked -= OnMultipleChoiceClicked;
						_linkedButtons[i].gameObject.SetActive(false);
					}
				}
			}

			if (_challengeButtonsParent != null)
			{
				_challengeButtonsParent.gameObject.SetActive(false);
			}

			if (_continueButtonParent != null)
			{
				_continueButtonParent.SetActive(false);
			}

			if (_buttonCancelMultipleChoice != null)
			{
				_buttonCancelMultipleChoice.gameObject.SetActive(false);
				_buttonCancelMultipleChoice.Clicked -= OnCancelClicked;
			}

		}


		/// <summary>
		/// Unregister first so confirm and cancel are never subscribed twice when Awake and the
		/// Initialize methods both call this.
		/// </summary>
		private void Register()
		{
			Unregister();

			if (_buttonCancel != null)
			{
				_buttonCancel.Clicked += OnCancelClicked;
			}

			if (_buttonConfirm != null)
			{
				_buttonConfirm.Clicked += OnConfirmClicked;
			}
		}

		/// <summary>
		/// Removes every handler the class adds except OnCancelClicked on the multiple-choice
		/// cancel button, which HideAll removes.
		/// </summary>
		private void Unregister()
		{
			if (_buttonCancel != null)
			{
				_buttonCancel.Clicked -= OnCancelClicked;
			}

			if (_buttonConfirm != null)
			{
				_buttonConfirm.Clicked -= OnConfirmClicked;
			}

			if (_buttonNext != null)
			{
				_buttonNext.Clicked -= OnNextClicked;
			}

			if (_linkedButtons != null)
			{
				for (int i = 0; i < _linkedButtons.Length; ++i)
				{
					if (_linkedButtons[i] != null)
					{
						_linkedButtons[i].Clicked -= OnMultipleChoiceClicked;
					}
				}
			}

			if (_buttonConfirmChallenge != null)
			{
				_buttonConfirmChallenge.Clicked -= OnChallengeResultClicked;
			}

			if (_buttonIncrease != null)
			{
				_buttonIncrease.Clicked -= OnIncreaseClicked;
			}

			if (_buttonDecrease != null)
			{
				_buttonDecrease.Clicked -= OnDecreaseClicked;
			}
		}

		/// <summary>
		/// Order matters: HideAll clears the previous layout before Register re-subscribes confirm
		/// and cancel.
		/// </summary>
		private void InitializeButtonController()
		{
			HideAll();
			Register();
		}

		private void SetNextButtonVisibility(bool isVisible, bool tween)
		{
			if (_buttonNext != null)
			{
				_buttonNext.SetVisible(isVisible, tween);
			}
		}


		private void OnNextClicked(GameViewButton button)
		{
			// Unlike the other handlers, Next also ignores clicks while the object is inactive in
			// the hierarchy.
			if (!_inputEnabled || !gameObject.activeInHierarchy)
			{
				return;
			}

			StopInputDelay();
			_inputEnabled = false;

			AudioController.PlaySound(SoundID.UI_SoftButton);
			Unregister();
			SetNextButtonVisibility(false, true);

			if (MessageProgress != null)
			{
				MessageProgress();
			}
		}

		private void OnConfirmClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			_inputEnabled = false;
			StopInputDelay();

			Unregister();

			if (MessageResult != null)
			{
				MessageResult(true);
			}
		}

		private void OnCancelClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			_inputEnabled = false;
			StopInputDelay();

			Unregister();

			if (MessageResult != null)
			{
				MessageResult(false);
			}
		}

		private void OnMultipleChoiceClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			_inputEnabled = false;
			StopInputDelay();

			Unregister();

			// Finds the clicked button by reference and reports its index; a button not in the
			// array only logs an error.
			if (_linkedButtons != null)
			{
				for (int i = 0; i < _linkedButtons.Length; ++i)
				{
					if (_linkedButtons[i] == button)
					{
						if (MessageMultipleChoiceResult != null)
						{
							MessageMultipleChoiceResult(i);
						}

						return;
					}
				}

				DebugBehaviour.LogError("Unable to find clicked button");
			}
		}

		private void OnChallengeResultClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			_inputEnabled = false;
			StopInputDelay();

			Unregister();

			AudioController.PlaySound(SoundID.UI_Button1);

			if (MessageChallengeResult != null)
			{
				MessageChallengeResult();
			}
		}

		private void OnIncreaseClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			if (MessageChallengeValueChanged != null)
			{
				MessageChallengeValueChanged(1);
			}

			// The +1 event is raised before clamping; the shown sum stops at 99, so at 99 another
			// click leaves the label at 99.
			_sum = Mathf.Min(_sum + 1, 99);
			if (_labelChallengeValue != null)
			{
				_labelChallengeValue.text = _sum.ToString();
			}
		}

		private void OnDecreaseClicked(GameViewButton button)
		{
			if (!_inputEnabled)
			{
				return;
			}

			if (MessageChallengeValueChanged != null)
			{
				MessageChallengeValueChanged(-1);
			}

			// Clamped at 0, so from 0 a decrease still shows 0.
			_sum = Mathf.Max(_sum - 1, 0);
			if (_labelChallengeValue != null)
			{
				_labelChallengeValue.text = _sum.ToString();
			}
		}


		/// <summary>
		/// Holds input off for 0.5 seconds of scaled game time, then enables it.
		/// </summary>
		private IEnumerator CoroutineDelayInput()
		{
			_inputEnabled = false;
			yield return new WaitForSeconds(0.5f);
			_inputEnabled = true;
		}
	}
}
