/*
 * Runs a given coroutine on this component and calls the stored callback once that coroutine
 * finishes; Init starts both.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorsaNix.Utils
{
    public class CoroutineHelp : MonoBehaviour
    {
        private Action _actionAfterCoroutine;

        public void Init(IEnumerator coroutine, Action actionAfterCoroutine)
        {
            _actionAfterCoroutine = actionAfterCoroutine;
            StartCoroutine(PlayCoroutine(coroutine));
        }

        private IEnumerator PlayCoroutine(IEnumerator coroutine)
        {
            // Yielding the enumerator runs it as a nested coroutine, so the callback waits until
            // it completes.
            yield return coroutine;
            _actionAfterCoroutine();
        }
    }
}
