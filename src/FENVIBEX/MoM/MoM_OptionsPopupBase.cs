/*
 * Generic base for popups that map an array of models onto a fixed set of linked buttons. A
 * subclass calls InitiailzeChoices, which hides every button, sets up and shows one button per
 * model in order, subscribes the click handler and keeps the array. A click hides the popup, which
 * also unsubscribes, plays a sound and passes the model at the clicked button's index to
 * OnModelSelected. Subclasses supply button setup and selection handling.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public abstract class MoM_OptionsPopupBase<T> : MonoBehaviour
    {
        [SerializeField]
        protected LocalizedTextNGUI _localizedText;

        [SerializeField]
        private GameViewButton[] _linkedButtons;

        protected T[] _models;

        public void Hide()
        {
            Cleanup();
            gameObject.SetActive(value: false);
        }

        protected void InitiailzeChoices(T[] models)
        {
            // With no buttons or no models nothing changes, and the previous models and
            // subscriptions stay.
            if (_linkedButtons == null || models == null)
            {
                return;
            }

            // Models beyond the button count are only warned about and never shown: with 6 models
            // and 4 buttons, the last 2 are dropped.
            if (models.Length > _linkedButtons.Length)
            {
                Debug.LogWarning("There are too many choices for this Message!");
            }

            HideAllButtons();
            int num = 0;
            // Stops at the shorter of the two arrays. A null button slot is skipped, but the index
            // still advances, so model i always stays paired with button i.
            while (num < _linkedButtons.Length)
            {
                if (num >= models.Length)
                {
                    break;
                }

                if (_linkedButtons[num] != null)
                {
                    InitializeButton(_linkedButtons[num], models[num]);
                    _linkedButtons[num].gameObject.SetActive(value: true);
                }

                num++;
            }

            // The models are stored after subscribing, and OnChoiceClicked looks up the clicked
            // model in this array by button index.
            Register();
            _models = models;
        }

        /// <summary>
        /// Subclasses that override this must still call the base, or the buttons stay subscribed
        /// after Hide.
        /// </summary>
        protected virtual void Cleanup()
        {
            Unregister();
        }

        protected abstract void OnModelSelected(T model);

        protected abstract void InitializeButton(GameViewButton button, T model);

        private void HideAllButtons()
        {
            if (_linkedButtons != null)
            {
                for (int i = 0; i < _linkedButtons.Length; i++)
                {
                    if (_linkedButtons[i] != null)
                    {
                        _linkedButtons[i].gameObject.SetActive(value: false);
                    }
                }
            }
        }

        private void Register()
        {
            // Unsubscribing first keeps one handler per button across repeated shows.
            Unregister();
            if (_linkedButtons != null)
            {
                for (int i = 0; i < _linkedButtons.Length; i++)
                {
                    if (_linkedButtons[i] != null)
                    {
                        _linkedButtons[i].Clicked += OnChoiceClicked;
                    }
                }
            }
        }

        private void Unregister()
        {
            if (_linkedButtons != null)
            {
                for (int i = 0; i < _linkedButtons.Length; i++)
                {
                    if (_linkedButtons[i] != null)
                    {
                        _linkedButtons[i].Clicked -= OnChoiceClicked;
                    }
                }
            }
        }

        private void OnChoiceClicked(GameViewButton buttonClicked)
        {
            // Hiding before the selection callback lets a handler that reopens the popup keep its
            // new button wiring.
            Hide();
            AudioController.PlaySound(SoundID.UI_Button1);
            if (_linkedButtons != null)
            {
                for (int i = 0; i < _linkedButtons.Length; i++)
                {
                    if (_linkedButtons[i] == buttonClicked)
                    {
                        OnModelSelected(_models[i]);
                        return;
                    }
                }

                // Logged when the clicked button is not among the linked buttons; no model is
                // selected then.
                Debug.LogError("Unable to find clicked button");
            }
        }
    }
}
