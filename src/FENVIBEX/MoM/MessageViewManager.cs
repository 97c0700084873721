/*
 * Scene singleton that wraps one MoM_MessagePopup, so any code can show normal, confirm/cancel,
 * multiple-choice or challenge messages through static calls. Each Show method first calls Hide,
 * then forwards its arguments unchanged to the popup on the live instance; with no instance the
 * call does nothing. Every hide goes through ImplHide. It uses the _isHiding flag to ignore
 * overlapping requests. For a tweened hide it waits half a second in a coroutine before clearing
 * the flag and running the callback.
 */
using FENVIBEX.Common;
using System.Collections;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MessageViewManager : SingletonBehaviour<MessageViewManager>
    {
        [SerializeField]
        private MoM_MessagePopup _messagePopup;

        /// <summary>
        /// True while a hide is in progress; after a tweened hide it stays set until CoroutineHide
        /// finishes its 0.5 second wait.
        /// </summary>
        private bool _isHiding;

        // ___________________
        // BEHAVIOUR METHODS

        private void Start()
        {
            // Hides the popup at startup without a tween and clears any callbacks it holds.
            ImplHide(false, null);
        }

        // ___________________
        // PUBLIC METHODS

        /// <summary>
        /// Show a simple popup message with OK button
        /// </summary>
        public static void ShowNormal(LocalizationPacket messageLocalization, PopupStyle style, PopupPlacement placement, 
                                        MoM_MessagePopup.ProgressDelegate progressCallback)
        {
            // Cancel any hide transition
            Hide();

            // Show normal message
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            // The cast gives null when no instance exists, and the message is then dropped
            // silently.
            if (messageViewManager != null)
                messageViewManager._messagePopup.ShowNormalMessage(messageLocalization, style, placement, progressCallback);
        }

        /// <summary>
        /// Show a confirm cancel popup message
        /// </summary>
        public static void ShowConfirmCancel(LocalizationPacket messageLocalization, ConfirmCancelLocalization popupLocalization,
                                                PopupStyle style, PopupPlacement placement, MoM_MessagePopup.DecisionDelegate decisionCallback)
        {
            // Cancel any hide transition
            Hide();

            // Show confirm cancel message
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            if (messageViewManager != null)
                messageViewManager._messagePopup.ShowConfirmCancelMessage(messageLocalization, popupLocalization, style, placement, decisionCallback);
        }

        public static void ShowMultipleChoiceMessage(LocalizationPacket messageLocalization, PopupStyle style, PopupPlacement placement,
                                                     MessageChoiceItem[] choices, MessageChoiceItem cancelChoice, MoM_MessagePopup.ChoiceSelectedDelegate choiceCallback)
        {
            // Cancel any hide transition
            Hide();

            // Show multiple choice message
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            if (messageViewManager != null)
                messageViewManager._messagePopup.ShowMultipleChoiceMessage(messageLocalization, style, placement, choices, cancelChoice, choiceCallback);
        }

        public static void ShowChallengeMessage(LocalizationPacket messageLocalization, PopupStyle style, PopupPlacement placement, 
                                                MoM_MessagePopup.ChallengeResultDelegate resultCallback, MoM_MessagePopup.ChallengeValueChangedDelegate valueChangedCallback)
        {
            // Cancel any hide transition
            Hide();

            // Show challenge message
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            if (messageViewManager != null)
                messageViewManager._messagePopup.ShowChallengeMessage(messageLocalization, style, placement, resultCallback, valueChangedCallback);
        }

        /// <summary>
        /// Immediate hide with no callback, used by every Show method. While a tweened hide is
        /// running, ImplHide returns early because _isHiding is set, so the new message is shown
        /// during that wait and the pending hide's callback still fires after it.
        /// </summary>
        public static void Hide()
        {
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            if (messageViewManager != null)
                messageViewManager.ImplHide(false, null);
        }

        /// <summary>
        /// With tween true, finishedCallback runs after the 0.5 second wait; with tween false it
        /// runs at once. With no live instance nothing happens, and the callback is not called.
        /// </summary>
        public static void Hide(bool tween, System.Action finishedCallback)
        {
            MessageViewManager messageViewManager = s_instance as MessageViewManager;
            if (messageViewManager != null)
                messageViewManager.ImplHide(tween, finishedCallback);
        }

        public static bool IsVisible
        {
            get
            {
                MessageViewManager messageViewManager = s_instance as MessageViewManager;
                if (messageViewManager == null)
                {
                    return false;
                }

                // activeInHierarchy is also false when a parent object is inactive, so the popup
                // then reports not visible even if its own object is active.
                return messageViewManager._messagePopup != null && messageViewManager._messagePopup.gameObject.activeInHierarchy;
            }
        }

        // ___________________
        // SINGLETON METHODS

        protected override void Initialize()
        {
            // No setup beyond the base singleton; the popup comes from the serialized field.
            return;
        }

        // ___________________
        // PRIVATE METHODS

        private void ImplHide(bool tween, System.Action finishedCallback)
        {
            // A second request during a running hide does not restart it; it only invokes its own
            // callback at once, which can be before the running tween ends.
            if(_isHiding)
            {
                if (finishedCallback != null)
                    finishedCallback();
                return;
            }
            _isHiding = true;

            // Hide
            if (_messagePopup != null)
            {
                // The second argument is always true here. Callbacks are cleared as soon as the
                // hide starts, not after the tween.
                _messagePopup.Hide(tween, true);
                _messagePopup.ClearCallbacks();
            }

            // Tweening?
            if (tween)
            {
                // The flag stays set until the coroutine ends, so hides requested during that time
                // only run their callbacks.
                StartCoroutine(CoroutineHide(finishedCallback));
            }
            else
            {
                _isHiding = false;
                if (finishedCallback != null)
                    finishedCallback();
            }
        }

        // ___________________
        // COROUTINES

        private IEnumerator CoroutineHide(System.Action finishedCallback)
        {
            // Time for hide animation
            yield return new WaitForSeconds(0.5f);
            // The flag is cleared before the callback, so the callback can itself show or hide a
            // message without being ignored.
            _isHiding = false;

            // Callback
            if (finishedCallback != null)
                finishedCallback();
        }
    }
}
