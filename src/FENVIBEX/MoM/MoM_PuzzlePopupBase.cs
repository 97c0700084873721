/*
 * Base for puzzle popups with a close button and a completed button. Show stores the puzzle model
 * and a finish callback, subscribes both buttons and activates the object; Hide unsubscribes,
 * deactivates it and clears the callback. Close reports false and completed reports true. A click
 * does not hide the popup, so the callback is expected to call Hide, and until then repeated
 * clicks call it again.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public abstract class MoM_PuzzlePopupBase : MonoBehaviour
    {
        public delegate void PuzzleClosedDelegate(bool completed);

        [SerializeField]
        private GameViewButton _buttonClose;

        [SerializeField]
        private GameViewButton _buttonCompleted;

        private PuzzleClosedDelegate _callbackFinished;

        protected IPuzzle _model;

        public void Show(IPuzzle model, PuzzleClosedDelegate finishedDelegate)
        {
            _callbackFinished = finishedDelegate;
            _model = model;
            Register();
            gameObject.SetActive(value: true);
        }

        public void Hide()
        {
            Unregister();
            gameObject.SetActive(value: false);
            // Cleared last, so after Hide any stray click finds no callback and does nothing.
            _callbackFinished = null;
        }

        private void Register()
        {
            // Unsubscribing first prevents doubled handlers when Show is called again without
            // Hide.
            Unregister();
            if (_buttonClose != null)
            {
                _buttonClose.Clicked += OnCloseClicked;
            }

            if (_buttonCompleted != null)
            {
                _buttonCompleted.Clicked += OnCompletedClicked;
            }
        }

        private void Unregister()
        {
            if (_buttonClose != null)
            {
                _buttonClose.Clicked -= OnCloseClicked;
            }

            if (_buttonCompleted != null)
            {
                _buttonCompleted.Clicked -= OnCompletedClicked;
            }
        }

        private void OnCloseClicked(GameViewButton button)
        {
            if (_callbackFinished != null)
            {
                _callbackFinished(false);
            }
        }

        private void OnCompletedClicked(GameViewButton button)
        {
            if (_callbackFinished != null)
            {
                _callbackFinished(true);
            }
        }
    }
}
