/*
 * On entering its state, processes trueEvent when the assigned product is marked owned, and
 * falseEvent otherwise, including when no product is assigned. It then finishes in the same call.
 */
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("Checks whether or not the given product is currently enabled in the user collection.")]
    public class IsProductOwned : HutongGames.PlayMaker.FsmStateAction
    {
        public ProductModel Product;
        public HutongGames.PlayMaker.FsmEvent trueEvent;
        public HutongGames.PlayMaker.FsmEvent falseEvent;

        public override void OnEnter()
        {
            if(Product != null && Product.Owned == true)
            {
                Fsm.ProcessEvent(trueEvent);
            }
            else
            {
                Fsm.ProcessEvent(falseEvent);
            }

            Finish();
        }
    }
}
