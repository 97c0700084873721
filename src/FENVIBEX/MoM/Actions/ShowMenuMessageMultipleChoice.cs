/*
 * Shows a message with a list of choices, plus an optional cancel choice, in the monster or item
 * menu, and waits for a selection. The selection callback finishes the action, records the
 * message, releases locks and fires the chosen item's event. A null selection is treated as
 * cancel.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class ShowMenuMessageMultipleChoice : ShowMenuMessage
    {
        [RequiredField, Tooltip("The key and event for each option")]
        public MessageChoiceItem[] Choices;

        [Tooltip("The choice to cancel the interaction")]
        public MessageChoiceItem CancelChoice;

        public override void Reset()
        {
            Choices = null;
            CancelChoice = null;
            base.Reset();
        }

        public override void OnEnter()
        {
            if (Message != null)
                Message.LocalizedValue = Message.ResolveLocalization();

            if (Menu == MenuType.Monster)
            {
                MoM_MenuViewManager<MoM_NodeMonster>.ShowMultipleChoiceMessage(Message,Choices, CancelChoice,OnChoice);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
            }
            else
            {
                MoM_MenuViewManager<MoM_NodeItem>.ShowMultipleChoiceMessage(Message, Choices, CancelChoice, OnChoice);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
            }
        }

        public override string ErrorCheck()
        {
            if (Choices == null || Choices.Length == 0)
                return "At least 1 choice is required";
            return base.ErrorCheck();
        }

        /// <summary>
        /// item is null on the cancel path. Only a real choice has its localization key recorded,
        /// and a choice with no Event ends the action without sending any event.
        /// </summary>
        private void OnChoice(MessageChoiceItem item)
        {
            Finish();
            MoM_MasterMessageCache.AddMessage(GameData.Round, Message);

            ReleaseLocks();
            if (item != null)
            {
                MoM_MasterMessageCache.AddMessage(GameData.Round, item.Localization.Key);
                if (item.Event != null)
                    Fsm.Event(item.Event);
            }
            else
            {
                // Cancel fires CancelChoice.Event only when a cancel choice is configured;
                // otherwise nothing is fired.
                if (CancelChoice != null)
                    Fsm.Event(CancelChoice.Event);
            }
        }
    }
}
