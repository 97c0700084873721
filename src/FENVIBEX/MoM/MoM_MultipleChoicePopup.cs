/*
 * A popup that shows localized text and one button per choice, using the base class to map choices
 * onto buttons. When a button is clicked, the base hides the popup and this class passes the
 * matching MessageChoiceItem to the stored callback. MessageChoiceItem pairs a label with an
 * FsmEvent; the flagged variant adds an FsmBool that reads false when no variable is bound.
 */
using FENVIBEX.Common;
using System;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MultipleChoicePopup : MoM_OptionsPopupBase<MessageChoiceItem>
    {
        public delegate void ChoiceSelectedDelegate(MessageChoiceItem Item);

        private ChoiceSelectedDelegate _callback;

        public void Show(LocalizationPacket messageLocalization, MessageChoiceItem[] choices, ChoiceSelectedDelegate callback)
        {
            // Replaces any earlier callback; it is not cleared after a selection.
            _callback = callback;
            if (_localizedText != null)
            {
                _localizedText.UpdateLocalization(messageLocalization);
            }

            InitiailzeChoices(choices);
            gameObject.SetActive(value: true);
        }

        protected override void InitializeButton(GameViewButton button, MessageChoiceItem model)
        {
            // A null button or model leaves that button's label unchanged, but the base still
            // shows the button.
            if (button != null && model != null)
            {
                button.SetLocalization(model.Localization);
            }
        }

        protected override void OnModelSelected(MessageChoiceItem model)
        {
            if (_callback != null)
            {
                _callback(model);
            }
        }
    }

    [Serializable]
    public class MessageChoiceItem
    {
        public LocalizationPacket Localization;

        public HutongGames.PlayMaker.FsmEvent Event;
    }

    [Serializable]
    public class MessageChoiceItemWithFlag : MessageChoiceItem
    {
        [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
        public HutongGames.PlayMaker.FsmBool Variable;

        public bool Value
        {
            get
            {
                // With no bound variable the flag reads false, so MoM_MessagePopup doesn't count
                // that choice as a visible button.
                if (Variable != null)
                {
                    return Variable.Value;
                }

                return false;
            }
        }
    }
}
