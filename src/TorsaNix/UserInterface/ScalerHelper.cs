/*
 * Whenever this RectTransform is resized, uniformly scales every listed target by the smaller of
 * its width and height ratios to a reference size, so targets fit without distortion.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TorsaNix.UserInterface
{
    public class ScalerHelper : UIBehaviour
    {
        [SerializeField]
        private Vector2 _referenceSize;

        [SerializeField]
        private Transform[] _targets = null;

        protected override void OnRectTransformDimensionsChange()
        {
            var selfRectTransform = (RectTransform)transform;
            var viewportSize = new Vector2(selfRectTransform.rect.width, selfRectTransform.rect.height);
            // Component-wise ratio; for example, an 800x600 rect against a 400x400 reference gives
            // (2, 1.5), so targets scale to 1.5.
            viewportSize /= _referenceSize;

            var minSize = Mathf.Min(viewportSize.x, viewportSize.y);

            var realScale = new Vector3(minSize, minSize, minSize);
            foreach (var target in _targets)
            {
                target.localScale = realScale;
            }
        }
    }
}
