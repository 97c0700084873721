using UnityEngine;

namespace FENVIBEX.Common
{
    /// <summary>
    /// Springs its object toward a target position, slowing as it closes in; it snaps onto the target and
    /// disables itself once within a thousandth of the distance it started from.
    /// </summary>
    public class SpringPositionNew : MonoBehaviour
    {
        public Vector3 target = Vector3.zero;
        public float strength = 10f;
        public bool worldSpace = false;
        public bool ignoreTimeScale = false;

        private float _threshold = 0f;

        /// <summary>
        /// Starts (or retargets) the spring on the object.
        /// </summary>
        public static SpringPositionNew Begin(GameObject go, Vector3 pos, float strength)
        {
            SpringPositionNew sp = go.GetComponent<SpringPositionNew>();
            if (sp == null)
            {
                sp = go.AddComponent<SpringPositionNew>();
            }
            sp.target = pos;
            sp.strength = strength;
            sp._threshold = 0f;
            sp.enabled = true;
            return sp;
        }

        private void Update()
        {
            float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            Vector3 current = worldSpace ? transform.position : transform.localPosition;

            if (_threshold == 0f)
            {
                _threshold = Mathf.Max((target - current).magnitude * 0.001f, 0.00001f);
            }

            Vector3 next = NGUIMath.SpringLerp(current, target, strength, delta);
            bool arrived = (target - next).sqrMagnitude <= _threshold * _threshold;
            if (arrived)
            {
                next = target;
            }

            if (worldSpace)
            {
                transform.position = next;
            }
            else
            {
                transform.localPosition = next;
            }

            if (arrived)
            {
                enabled = false;
            }
        }
    }
}
