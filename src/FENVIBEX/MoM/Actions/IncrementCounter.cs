/*
 * Adds value to an FSM int variable and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class IncrementCounter : FsmStateAction
    {
        [RequiredField,
        Tooltip("Variable to increment")]
        public FsmInt variable;

        [RequiredField,
        Tooltip("Value to increment the counter")]
        public FsmInt value;

        [HideInInspector]
        public bool IsNegative;

        public override void OnEnter()
        {
            // IsNegative applies only when value is bound to a variable. A literal is always added
            // as is, so IsNegative with a literal 3 still adds 3.
            if (value.UsesVariable)
            {
                variable.Value += IsNegative ? -value.Value : value.Value;
            }
            else
            {
                variable.Value += value.Value;
            }

            Finish();
        }
    }
}
