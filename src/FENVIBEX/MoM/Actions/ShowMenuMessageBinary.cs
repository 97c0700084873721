/*
 * Shows a two-option prompt in either the monster menu or the item menu, optionally locking that
 * menu, and waits for the player's choice. When the choice arrives, the action finishes and
 * releases locks. It then records the message and the chosen option's key under the current round
 * and fires the matching event.
 */
using FENVIBEX;
using FENVIBEX.Common;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness"), Note("Show a Binary choice message in on of the in-game menus")]
    public class ShowMenuMessageBinary : ShowMenuMessage
    {
        public LocalizationPacket OptionA = new LocalizationPacket() { Key = "UI_CANCEL" };
        public LocalizationPacket OptionB = new LocalizationPacket() { Key = "UI_CONFIRM" };


        public FsmEvent EventA;
        public FsmEvent EventB;

        public override void OnEnter()
        {
            if (Message != null)
                Message.LocalizedValue = Message.ResolveLocalization();

            if (Menu == MenuType.Monster)
            {
                // OptionB is passed in the confirm slot and OptionA in the other. With the
                // defaults, the confirm button shows UI_CONFIRM and leads to EventB.
                MoM_MenuViewManager<MoM_NodeMonster>.ShowBinaryMessage(Message, OptionB, OptionA, OnDecision);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
            }
            else
            {
                MoM_MenuViewManager<MoM_NodeItem>.ShowBinaryMessage(Message, OptionB, OptionA, OnDecision);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
            }
        }

        void OnDecision(bool confirm)
        {
            // Finishing and ReleaseLocks both come before any event is fired, so the next state
            // starts with this action done and its locks already released.
            Finish();
            MoM_MasterMessageCache.AddMessage(GameData.Round, Message);

            ReleaseLocks();

            if (confirm)
            {
                MoM_MasterMessageCache.AddMessage(GameData.Round, OptionB.Key);
                if (EventB != null)
                    Fsm.Event(EventB);
                else
                    Debug.LogWarning("No event associated with option 0");
            }
            else
            {
                MoM_MasterMessageCache.AddMessage(GameData.Round, OptionA.Key);
                if (EventA != null)
                    Fsm.Event(EventA);
                else
                    Debug.LogWarning("No event associated with option 1");
            }
        }


    }
}
