/*
 * Spins the GameObject about its local z axis by Speed degrees on each physics step.
 */
using UnityEngine;

namespace TorsaNix.Utils
{
    public class AutoRotate : MonoBehaviour {

        [SerializeField]
        public float Speed = 1;

        void FixedUpdate () {
            transform.Rotate(0, 0, Speed);
        }
    }
}
