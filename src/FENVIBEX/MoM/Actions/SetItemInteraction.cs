/*
 * Sets one interaction option on the item from ItemActionBase. The slot chosen by Index gets
 * InteractionName and the FSM event named by EventName. If any field is missing or the event name
 * is empty, the item is left unchanged.
 */
using System;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Obsolete")]
    public class SetItemInteraction : ItemActionBase
    {
        [RequiredField()]
        [Tooltip("The index of the interaction [0 - 3]")]
        public FsmInt Index;
        public LocalizationPacket InteractionName;

        [UIHint(UIHint.FsmEvent)]
        public FsmString EventName;

        protected override void PerformAction()
        {
            if(_item == null)
            {
                return;
            }

            if(Index == null)
            {
                return;
            }

            if(InteractionName == null)
            {
                return;
            }

            if(EventName == null || string.IsNullOrEmpty(EventName.Value))
            {
                return;
            }

            // Index is passed on without a range check here.
            _item.SetInteractionOption(Index.Value, InteractionName, EventName.Value);
        }

        public override string ErrorCheck()
        {
            // Mirrors the runtime check, so an empty event name is reported in the editor rather
            // than silently skipped.
            if(EventName == null || string.IsNullOrEmpty(EventName.Value))
            {
                return "Event Name cannot be null";
            }

            return base.ErrorCheck();
        }

        public override void Reset()
        {
            // Reset clears Index and EventName but leaves InteractionName as it is.
            Index = null;
            EventName = null;

            base.Reset();
        }
    }
}
