/*
 * Forwards state queries and changes to the StateMachineEngine on the same GameObject, which it
 * looks up lazily and caches.
 */
using System;
using UnityEngine;

namespace StateMachine
{
    [RequireComponent(typeof(StateMachineEngine))]
    public class StateMachineBehaviour : MonoBehaviour
    {
        private StateMachineEngine _stateMachine;
        public StateMachineEngine stateMachine
        {
            get
            {
                // GetComponent runs again on each access until an engine is found, then the cached
                // one is reused; if none exists, every access throws instead of returning null.
                if (_stateMachine == null)
                {
                    _stateMachine = GetComponent<StateMachineEngine>();
                }

                if (_stateMachine == null)
                {
                    throw new Exception("Please make sure StateMachineEngine is also present on any StateMachineBehaviour objects");
                }
                return _stateMachine;
            }
        }

        public System.Enum GetState()
        {
            return stateMachine.GetState();
        }

        protected void Initialize<T>()
        {
            // Passes this behaviour itself to the engine along with the type T.
            stateMachine.Initialize<T>(this);
        }

        protected void ChangeState(System.Enum newState)
        {
            stateMachine.ChangeState(newState);
        }
    }
}
