/*
 * Stores in an FSM int how many monsters of the configured model are in play, as counted by the
 * monster manager.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Tooltip("Gets the number of monsters of the given type currently in-play and stores it")]
    public class GetMonsterCount : FsmStateAction
    {
        public MonsterModel Model;

        [RequiredField,
        UIHint(UIHint.Variable)]
        public FsmInt storeResult;

        public override void Reset()
        {
            Model = null;
            storeResult = null;
        }

        public override void OnEnter()
        {
            // With no model or no target variable, the action finishes without writing, so the
            // variable keeps its previous value.
            if (Model != null && storeResult != null)
            {
                storeResult.Value = MoM_MonsterManager.GetCountInPlay(Model);
            }

            base.Finish();
        }

        public override string ErrorCheck()
        {
            if (Model == null) return "Model is required.";
            return base.ErrorCheck();
        }
    }
}
