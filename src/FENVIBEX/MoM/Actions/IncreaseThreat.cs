/*
 * Adds the configured amount to the game's threat and finishes. A null value skips the addition.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class IncreaseThreat : FsmStateAction
    {
        [RequiredField,
        Tooltip("Value to increment tthe threat")]
        public FsmInt value;

        public override void OnEnter()
        {
            if (value != null)
                GameData.AddThreat(value.Value);

            base.Finish();
        }
    }
}
