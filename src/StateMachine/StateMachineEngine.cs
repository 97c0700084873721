using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StateMachine
{
    /// <summary>
    /// Runs the states of a StateMachineBehaviour. The states are the values of an enum; for a
    /// state named S the owner may declare S_Enter and S_Exit (void, or IEnumerator to run over
    /// several frames) and S_Update, S_LateUpdate, S_FixedUpdate (void). A state change runs the
    /// old state's Exit, then the new state's Enter; per-frame hooks run only outside a change.
    /// </summary>
    public class StateMachineEngine : MonoBehaviour
    {
        private StateMachineBehaviour _owner;
        private Dictionary<Enum, StateMapping> _stateLookup;
        private StateMapping _currentState;
        private bool _isInTransition;
        private Coroutine _transition;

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
                throw new ArgumentException("The state machine must be initialized with an enum type, not " + typeof(T).Name);
            }
            Array values = Enum.GetValues(typeof(T));
            if (values.Length < 1)
            {
                throw new ArgumentException("Enum provided to Initialize must have at least 1 visible definition");
            }

            StopTransition();
            _owner = owner;
            _currentState = null;
            _stateLookup = new Dictionary<Enum, StateMapping>();
            foreach (Enum value in values)
            {
                if (!_stateLookup.ContainsKey(value))
                {
                    _stateLookup.Add(value, new StateMapping(value));
                }
            }

            // Private hooks of base classes are found too, so walk the owner's type chain.
            for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (MethodInfo method in methods)
                {
                    int separator = method.Name.LastIndexOf('_');
                    if (separator <= 0 || method.GetParameters().Length != 0 || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    string stateName = method.Name.Substring(0, separator);
                    string hook = method.Name.Substring(separator + 1);
                    StateMapping mapping = FindMapping(stateName);
                    if (mapping != null)
                    {
                        Bind(mapping, hook, method, owner);
                    }
                }
            }
        }

        private StateMapping FindMapping(string stateName)
        {
            foreach (KeyValuePair<Enum, StateMapping> pair in _stateLookup)
            {
                if (pair.Key.ToString() == stateName)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        // A derived class's hook is met first, so one already bound is kept.
        private static void Bind(StateMapping mapping, string hook, MethodInfo method, object target)
        {
            switch (hook)
            {
                case "Enter":
                    if (mapping.Enter == (Func<IEnumerator>)DoNothingCoroutine)
                    {
                        mapping.Enter = MakeRoutine(method, target);
                    }
                    break;
                case "Exit":
                    if (mapping.Exit == (Func<IEnumerator>)DoNothingCoroutine)
                    {
                        mapping.Exit = MakeRoutine(method, target);
                    }
                    break;
                case "Update":
                    if (mapping.Update == (Action)DoNothing)
                    {
                        mapping.Update = MakeAction(method, target);
                    }
                    break;
                case "LateUpdate":
                    if (mapping.LateUpdate == (Action)DoNothing)
                    {
                        mapping.LateUpdate = MakeAction(method, target);
                    }
                    break;
                case "FixedUpdate":
                    if (mapping.FixedUpdate == (Action)DoNothing)
                    {
                        mapping.FixedUpdate = MakeAction(method, target);
                    }
                    break;
            }
        }

        private static Func<IEnumerator> MakeRoutine(MethodInfo method, object target)
        {
            if (typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                return () => (IEnumerator)method.Invoke(target, null);
            }
            return () =>
            {
                method.Invoke(target, null);
                return null;
            };
        }

        private static Action MakeAction(MethodInfo method, object target)
        {
            return () => method.Invoke(target, null);
        }

        public void ChangeState(Enum newState)
        {
            if (_stateLookup == null)
            {
                throw new Exception("States have not been configured, please call Initialize before trying to set state");
            }
            StateMapping nextState;
            if (newState == null || !_stateLookup.TryGetValue(newState, out nextState))
            {
                throw new Exception("No state with the name " + newState + " can be found. Please make sure you are using the enum type the state machine was initialized with");
            }
            if (_currentState == nextState && !_isInTransition)
            {
                return;
            }

            // A change during a change abandons the rest of the one under way.
            StopTransition();

            // The first step runs now, like a coroutine started in Unity: when Exit and Enter
            // do not wait, the state has changed when this call returns.
            IEnumerator routine = Transition(nextState);
            if (routine.MoveNext())
            {
                _transition = StartCoroutine(ContinueTransition(routine, routine.Current));
            }
        }

        public Enum GetState()
        {
            return _currentState != null ? _currentState.state : null;
        }

        private void StopTransition()
        {
            if (_transition != null)
            {
                StopCoroutine(_transition);
                _transition = null;
            }
            _isInTransition = false;
        }

        private IEnumerator Transition(StateMapping nextState)
        {
            _isInTransition = true;
            if (_currentState != null)
            {
                IEnumerator exit = _currentState.Exit();
                if (exit != null)
                {
                    while (exit.MoveNext())
                    {
                        yield return exit.Current;
                    }
                }
            }

            _currentState = nextState;

            IEnumerator enter = nextState.Enter();
            if (enter != null)
            {
                while (enter.MoveNext())
                {
                    yield return enter.Current;
                }
            }
            _isInTransition = false;
        }

        private IEnumerator ContinueTransition(IEnumerator routine, object first)
        {
            yield return first;
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
            _transition = null;
        }

        private void Update()
        {
            if (_currentState != null && !_isInTransition)
            {
                _currentState.Update();
            }
        }

        private void LateUpdate()
        {
            if (_currentState != null && !_isInTransition)
            {
                _currentState.LateUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (_currentState != null && !_isInTransition)
            {
                _currentState.FixedUpdate();
            }
        }
    }
}
