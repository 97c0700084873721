/*
 * One threshold-and-event pair that CheckCounter reads when it picks an event.
 */
using HutongGames.PlayMaker;
using System;

namespace FENVIBEX.MoM.Actions
{
    [Serializable]
    public class CounterResult
    {
        public FsmInt input;
        public FsmEvent outEvent;
    }
}
