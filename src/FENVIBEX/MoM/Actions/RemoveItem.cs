/*
 * Removes the MoM_NodeItem component of the Item game object through
 * Manager<MoM_NodeItem>.RemoveItem, then finishes. With no Item set, only Finish runs.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    public class RemoveItem : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.CheckForComponent(typeof(MoM_NodeFeature))]
        [HutongGames.PlayMaker.Tooltip("The item to remove in the item manager")]
        public HutongGames.PlayMaker.FsmGameObject Item;

        public override void OnEnter()
        {
            if(Item != null && Item.Value != null)
            {
                Manager<MoM_NodeItem>.RemoveItem(Item.Value.GetComponent<MoM_NodeItem>());
            }

            Finish();
        }
    }
}
