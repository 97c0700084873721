/*
 * Shows a challenge prompt in the monster or item menu whose adjust control changes the Sum
 * variable. On submit, it picks the outcome event from ResultPairs for the final Sum. The message
 * is recorded under the current round, and locks are released before that event is fired.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class ShowMenuMessageChallenge : ShowMenuMessage
    {
        public FsmInt Sum;
        [RequiredField, Tooltip("The amounts and events for certain RunningSums")]
        public DisplayMessageChallenge.ChallengeResultPairs[] ResultPairs = null;

        public override void Reset()
        {
            Sum = null;
            ResultPairs = null;
            base.Reset();
        }

        public override void OnEnter()
        {
            if (Message != null)
                Message.LocalizedValue = Message.ResolveLocalization();

            if (Menu == MenuType.Monster)
            {
                MoM_MenuViewManager<MoM_NodeMonster>.ShowChallengeMessage(Message,OnSubmit, OnValueChanged);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
            }
            else
            {
                MoM_MenuViewManager<MoM_NodeItem>.ShowChallengeMessage(Message, OnSubmit, OnValueChanged);
                if (LockMenu)
                    MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
            }
        }

        public override string ErrorCheck()
        {
            if (ResultPairs == null || ResultPairs.Length == 0)
                return "Atleast 1 result pair is required.";

            return base.ErrorCheck();
        }

        /// <summary>
        /// Applies one step from the menu and clamps the total to 0 to 99. For example, Sum 98 with
        /// delta +5 becomes 99, and Sum 0 with delta -1 stays 0.
        /// </summary>
        void OnValueChanged(int delta)
        {
            if (Sum != null)
                Sum.Value = Mathf.Clamp(Sum.Value + delta, 0, 99);
        }

        private void OnSubmit()
        {
            Finish();

            MoM_MasterMessageCache.AddMessage(GameData.Round, Message);

            ReleaseLocks();
            // When GetResultEvent returns null, no event is sent.
            var evt = DisplayMessageChallenge.GetResultEvent(ResultPairs, Sum.Value);
            if (evt != null)
                Fsm.Event(evt);
        }
    }

}
