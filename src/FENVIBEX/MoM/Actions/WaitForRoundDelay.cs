/*
 * Waits for a number of round changes, counted through GameData's round-changed notification, then
 * fires continueEvent, or finishes when no event is set. A missing or non-positive Delay continues
 * at once without subscribing. The handler is removed when the count is reached and on exit, so
 * counting stops once the delay is met or the state is left.
 */
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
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
                if (Delay.Value <= 0)
                {
                    if (continueEvent != null)
                        Fsm.Event(continueEvent);
                    else
                        Finish();
                }
                else
                {
                    // The count restarts at zero on every entry, so re-entering the state waits
                    // the full Delay again.
                    _currentRound = 0;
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
                // Round changes are counted in _currentRound, so Delay keeps its value for the
                // next entry. For example, a Delay of 2 fires on the second round change.
                _currentRound++;
                if (_currentRound >= Delay.Value)
                {
                    // The handler is removed before the event is sent, so later round changes are
                    // not counted again.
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
            // Removing the handler first keeps a repeated entry from adding it a second time.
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
