/*
 * Runs queued mythos events one after another inside a coroutine. If the manager allows it, a
 * random mythos is first built at runtime: a new GameObject with a PlayMakerFSM set from the
 * model's template and a MoM_MythosEvent, added to the manager. Each event taken from the manager
 * has its model's threat cost spent, is executed and waited on while running, and is then ended.
 * The runtime-built event's object is destroyed afterwards. The current event lives in a static
 * field so DidErrorOccur can query it.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness - Templates")]
    public class ExecuteMythosEvents : FsmStateAction
    {
        static MoM_MythosEvent s_currentEvent;

        public override void OnEnter()
        {
            if (Owner != null)
                Owner.GetComponent<MonoBehaviour>().StartCoroutine(CoroutineDisplayMythosEvents());
        }

        IEnumerator CoroutineDisplayMythosEvents()
        {
            // Allow the event type system to transition FSMs are disable transition state
            yield return new WaitForSeconds(0.1f);

            // Create a random mythos from the deck and continue
            MoM_MythosEvent dynamicEvent = null;
            if (MoM_MythosManager.CanAddMythosEvent())
            {
                MythosEventModel model = MoM_MythosManager.GetRandomMythos();
                if (model != null)
                {
                    GameObject eventObject = new GameObject(model.Name);
                    PlayMakerFSM eventFSM = eventObject.AddComponent<PlayMakerFSM>();
                    dynamicEvent = eventObject.AddComponent<MoM_MythosEvent>();
                    dynamicEvent.Model = model;
                    // The using block disposes the runtime template once its asset has been
                    // assigned to the FSM.
                    using (RuntimeFsmTemplate template = model.MythosEventLogic)
                        eventFSM.SetFsmTemplate(template.Asset);
                    eventFSM.Fsm.Start();
                    MoM_MythosManager.AddEvent(dynamicEvent);
                    
                    // Allow dynamic mythos event to setup before we run the logic
                    yield return null;
                }
            }

            s_currentEvent = MoM_MythosManager.GetNextEvent();
            while (s_currentEvent != null)
            {
                // Take away the threat first
                if (s_currentEvent.Model != null) GameData.SpendThreat(s_currentEvent.Model.ThreatCost);

                // Execute Logic!
                s_currentEvent.ExecuteEvent();
                while (s_currentEvent.IsRunning) yield return null;
                s_currentEvent.EndEvent();
                // Only the event built above is destroyed; events supplied by the manager keep
                // their objects.
                if (s_currentEvent == dynamicEvent)
                    Object.Destroy(s_currentEvent.gameObject);

                // get the next event in the queue
                s_currentEvent = MoM_MythosManager.GetNextEvent();
            }
            base.Finish();
        }

        /// <summary>
        /// Returns false whenever no event is current, including after the loop ends. Otherwise it
        /// has the event check itself and returns its flag.
        /// </summary>
        public static bool DidErrorOccur() 
        {
            if (s_currentEvent == null) return false;
            s_currentEvent.CheckForError();
            return s_currentEvent.ErrorOccurred;
        }


    }
}
