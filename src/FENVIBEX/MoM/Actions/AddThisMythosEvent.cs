/*
 * On entering its state, takes the MoM_MythosEvent component from the game object that owns the
 * state machine and queues it with MoM_MythosManager.AddEvent. Finish runs whether or not a
 * component was found.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Note("Add this mythos event to the mythos phase")]
    public class AddThisMythosEvent : HutongGames.PlayMaker.FsmStateAction
    {
        public override void OnEnter()
        {
            if (Owner != null)
            {
                MoM_MythosEvent s = Owner.GetComponent<MoM_MythosEvent>();
                if (s != null)
                {
                    MoM_MythosManager.AddEvent(s);
                }
            }

            Finish();
        }
    }
}
