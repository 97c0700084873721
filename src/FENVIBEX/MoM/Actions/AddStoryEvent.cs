/*
 * PlayMaker state action that, on entering its state, takes the MoM_MythosEvent component from
 * StoryEventObject and passes it to MoM_MythosManager.AddEvent. A missing object or component is
 * skipped, but Finish runs either way so the action always completes.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Note("Add the given story event to the mythos phase")]
    public class AddStoryEvent : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.CheckForComponent(typeof(MoM_MythosEvent))]
        public HutongGames.PlayMaker.FsmGameObject StoryEventObject;

        public override void OnEnter()
        {
            if (StoryEventObject != null)
            {
                MoM_MythosEvent s = StoryEventObject.GetComponent<MoM_MythosEvent>();
                if (s != null)
                {
                    MoM_MythosManager.AddEvent(s);
                }
            }

            Finish();
        }
    }
}
