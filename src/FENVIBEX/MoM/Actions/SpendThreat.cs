/*
 * Lowers the game's threat by the configured amount through GameData.SpendThreat, skipping the
 * call when no value is set, and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SpendThreat : FsmStateAction
    {

        [RequiredField, Tooltip("Value to decrement the threat")]
        public FsmInt value;

        public override void OnEnter()
        {
            if (value != null)
                GameData.SpendThreat(value.Value);

            Finish();
        }
    }
}
