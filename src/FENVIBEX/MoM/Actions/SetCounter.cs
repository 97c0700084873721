/*
 * Copies value into variable and finishes. The hidden IsNegative flag negates the copy only when
 * value is bound to an FSM variable. Example: with IsNegative true, a bound 4 gives -4, while a
 * constant 4 gives 4.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SetCounter : FsmStateAction
    {
        [RequiredField()]
        [HutongGames.PlayMaker.Tooltip("Localization key for the message text.")]
        public FsmInt variable;
        [RequiredField()]
        [HutongGames.PlayMaker.Tooltip("Events fired by the action")]
        public FsmInt value;

        [HideInInspector()]
        public bool IsNegative = false;
        
        public override void OnEnter()
        {
            if(value.UsesVariable)
            {
                variable.Value = IsNegative ? -value.Value : value.Value;     
            }
            else
            {
                variable.Value = value.Value; 
            }

            Finish();
        }
    }
}
