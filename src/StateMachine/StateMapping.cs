/*
 * Holds the callbacks for one enum state; each hook starts as the engine's do-nothing method, so
 * an unset hook can still be called.
 */
using System;
using System.Collections;

namespace StateMachine
{
    public class StateMapping
    {
        public Enum state;
        public Func<IEnumerator> Enter = StateMachineEngine.DoNothingCoroutine;
        public Func<IEnumerator> Exit = StateMachineEngine.DoNothingCoroutine;
        public Action Update = StateMachineEngine.DoNothing;
        public Action LateUpdate = StateMachineEngine.DoNothing;
        public Action FixedUpdate = StateMachineEngine.DoNothing;

        public StateMapping(Enum state)
        {
            this.state = state;
        }
    }
}
