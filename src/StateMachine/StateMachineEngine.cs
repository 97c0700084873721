using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StateMachine
{
    /// <summary>
    /// Drives the states of the StateMachineBehaviour beside it. Each value of the enum given to
    /// Initialize is a state; the behaviour's methods named "State_Enter", "State_Exit" (void or
    /// IEnumerator) and "State_Update", "State_LateUpdate", "State_FixedUpdate" (void) are that
    /// state's hooks. Leaving a state runs its Exit, then the next state's Enter; while either is
    /// still running, no per-frame hook runs.
    /// </summary>
    public class StateMachineEngine : MonoBehaviour
    {
        private Dictionary<Enum, StateMapping> _mappings;
        private StateMapping _active;
        private bool _changing;
        private Coroutine _change;

        public static void DoNothing()
        {
        }

        public static IEnumerator DoNothingCoroutine()
        {
            yield break;
        }

        public void Initialize<T>(StateMachineBehaviour owner)
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(typeof(T).Name + " is no enum: a machine's states are the values of an enum");
            }

            CancelChange();
            _active = null;
            _mappings = new Dictionary<Enum, StateMapping>();
            Dictionary<string, StateMapping> byName = new Dictionary<string, StateMapping>();
            foreach (Enum value in Enum.GetValues(typeof(T)))
            {
                if (!_mappings.ContainsKey(value))
                {
                    StateMapping mapping = new StateMapping(value);
                    _mappings.Add(value, mapping);
                    byName[value.ToString()] = mapping;
                }
            }

            // The hooks may be private and declared on a base class of the owner, so every class
            // up to MonoBehaviour is searched; the most derived declaration wins.
            for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int underscore = method.Name.LastIndexOf('_');
                    StateMapping mapping;
                    if (underscore > 0 && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition
                        && byName.TryGetValue(method.Name.Substring(0, underscore), out mapping))
                    {
                        Hook(mapping, method.Name.Substring(underscore + 1), method, owner);
                    }
                }
            }
        }

        private static void Hook(StateMapping mapping, string phase, MethodInfo method, object owner)
        {
            Func<IEnumerator> routine = () => method.Invoke(owner, null) as IEnumerator;
            Action step = () => method.Invoke(owner, null);
            if (phase == "Enter" && mapping.Enter == (Func<IEnumerator>)DoNothingCoroutine) mapping.Enter = routine;
            else if (phase == "Exit" && mapping.Exit == (Func<IEnumerator>)DoNothingCoroutine) mapping.Exit = routine;
            else if (phase == "Update" && mapping.Update == (Action)DoNothing) mapping.Update = step;
            else if (phase == "LateUpdate" && mapping.LateUpdate == (Action)DoNothing) mapping.LateUpdate = step;
            else if (phase == "FixedUpdate" && mapping.FixedUpdate == (Action)DoNothing) mapping.FixedUpdate = step;
        }

        public void ChangeState(Enum newState)
        {
            if (_mappings == null)
            {
                throw new InvalidOperationException(name + ": ChangeState came before Initialize gave the machine its states");
            }
            StateMapping next;
            if (newState == null || !_mappings.TryGetValue(newState, out next))
            {
                throw new ArgumentException(name + ": " + (newState == null ? "null" : newState.GetType().Name + "." + newState) + " is not a state of this machine");
            }
            if (next == _active && !_changing)
            {
                return;
            }

            // A new change drops what is left of one still running.
            CancelChange();

            // As with a coroutine Unity starts, the first step runs at once: hooks that do not
            // wait have run, and the state is the new one, when this call returns.
            IEnumerator steps = Change(next);
            if (steps.MoveNext())
            {
                _change = StartCoroutine(Rest(steps));
            }
        }

        public Enum GetState()
        {
            return _active == null ? null : _active.state;
        }

        private void CancelChange()
        {
            if (_change != null)
            {
                StopCoroutine(_change);
                _change = null;
            }
            _changing = false;
        }

        private IEnumerator Change(StateMapping next)
        {
            _changing = true;
            if (_active != null)
            {
                IEnumerator exit = _active.Exit();
                while (exit != null && exit.MoveNext())
                {
                    yield return exit.Current;
                }
            }
            _active = next;
            IEnumerator enter = next.Enter();
            while (enter != null && enter.MoveNext())
            {
                yield return enter.Current;
            }
            _changing = false;
        }

        // Yields what the first step of steps yielded, then runs it to its end.
        private IEnumerator Rest(IEnumerator steps)
        {
            do
            {
                yield return steps.Current;
            }
            while (steps.MoveNext());
            _change = null;
        }

        private void Update()
        {
            if (_active != null && !_changing) _active.Update();
        }

        private void LateUpdate()
        {
            if (_active != null && !_changing) _active.LateUpdate();
        }

        private void FixedUpdate()
        {
            if (_active != null && !_changing) _active.FixedUpdate();
        }
    }
}
