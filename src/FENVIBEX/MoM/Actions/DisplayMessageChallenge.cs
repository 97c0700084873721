/*
 * A message action in which the player adjusts a running total, and that total picks the next
 * event. Value changes from the popup update Sum within 0 to 99. On result, the message and the
 * total are logged and the popup hides. The hide handler then finishes and fires the event chosen
 * by GetResultEvent.
 */
using HutongGames.PlayMaker;
using FENVIBEX.Common;
using UnityEngine;
using System;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("This message allows to display a message to the user with multiple choice. \nThe events CHOICE_n can be used to trigger the next state using the choice selected by the user.")]
    public class DisplayMessageChallenge : DisplayMessage
    {
        /// <summary>
        /// One threshold: totals up to Sum lead to Event.
        /// </summary>
        [Serializable]
        public class ChallengeResultPairs
        {
            public int Sum;
            public FsmEvent Event;
        }

        public FsmInt Sum;
        [RequiredField]
        [Tooltip("The amounts and events for certain RunningSums")]
        public ChallengeResultPairs[] ResultPairs;

        protected override void PerformAction()
        {
            BeginDisplayMessage(MessageSource);

            MessageViewManager.ShowChallengeMessage(Message, GetStyle(), GetPlacement(), OnResult, OnValueChanged);
        }

        private void OnResult()
        {
            LogMessage();

            // The total is copied into a new FsmInt, so the logged number keeps this value even if
            // Sum changes later.
            FsmInt runningSum = new FsmInt(Sum.Value);
            MoM_LocalizationPacket number = new MoM_LocalizationPacket("UI_NUMBER", LocalizationFilterType.Variable_Int);
            number.Inserts[0].VariableInt = runningSum;
            number.ResolveLocalization();
            MoM_MasterMessageCache.AddMessage(GameData.Round, number);

            MessageViewManager.Hide(true, OnHideFinished);
        }

        protected override void OnHideFinished()
        {
            FinishAction();

            // If no event is found, none is sent, but the action has already finished.
            FsmEvent resultEvent = GetResultEvent(ResultPairs, Sum.Value);
            if (resultEvent != null)
            {
                Fsm.Event(resultEvent);
            }
        }

        /// <summary>
        /// Returns the event of the first non-null pair whose Sum is at least the total, or else
        /// the last pair's event. With pairs 3, 6 and 10, a total of 5 gives the second event and
        /// 12 gives the last.
        /// </summary>
        public static FsmEvent GetResultEvent(ChallengeResultPairs[] pairs, int sum)
        {
            if (pairs == null)
                return null;

            for (int i = 0; i < pairs.Length; i++)
            {
                ChallengeResultPairs item = pairs[i];
                if (item != null && sum <= item.Sum)
                {
                    return item.Event;
                }
            }

            return pairs[pairs.Length - 1].Event;
        }

        private void OnValueChanged(int delta)
        {
            if (Sum != null)
                Sum.Value = Mathf.Clamp(Sum.Value + delta, 0, 99);
        }
    }
}
