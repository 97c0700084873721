using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    /// <summary>
    /// Waits for Delay round changes, then fires continueEvent. A missing or non-positive delay
    /// continues immediately.
    /// </summary>
    [ActionCategory("Mansions of Madness"), Tooltip("Wait for the specified number of rounds.")]
    public class WaitForRoundDelay : FsmStateAction
    {
        int _currentRound;
        [Tooltip("The number of rounds to wait")]        
        public FsmInt Delay;

        [RequiredField, Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        private Condition _condition;

        public override void OnEnter()
        {
            if (Delay != null)
            {
                // Only a missing event leads to Finish; when the event is set, the transition
                // itself ends the state.
                if (Delay.Value <= 0)
                {
                    if (continueEvent != null)
                        Fsm.Event(continueEvent);
                    else
                        Finish();
                }
                else
                {
                    RegisterHandler();
                }
            }
            else
            {
                if (continueEvent != null)
                    Fsm.Event(continueEvent);
                else
                    Finish();
            }

        }

        public void OnIntVarChanged(int changed)
        {
            if (Delay != null)
            {
                // Each round change decrements the shared FsmInt itself, so a Delay bound to a
                // variable ends at 0 after the wait. For example, a Delay of 2 fires on the second
                // round change.
                Delay.Value--;
                if (Delay.Value <= 0)
                {
                    UnregisterHandler();

                    if (continueEvent != null)
                        Fsm.Event(continueEvent);
                    else
                        Finish();
                }
            }
        }

        void RegisterHandler()
        {
            // The handler is removed first so re-entry does not count each round twice.
            UnregisterHandler();
            GameData.RegisterRoundChanged(OnIntVarChanged);
        }

        void UnregisterHandler()
        {
            GameData.UnregisterRoundChanged(OnIntVarChanged);
        }

        public override void OnExit()
        {
            UnregisterHandler();
        }

    }

}
