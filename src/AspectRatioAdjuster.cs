/*
 * Each frame, sets the sibling AspectRatioFitter's ratio to screen width over height, scaled by
 * _customAdjuster, and inverts that factor in portrait so the fitted rectangle follows orientation
 * and resizing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
public class AspectRatioAdjuster : MonoBehaviour
{
    [SerializeField]
    private float _customAdjuster = 1f;

    private float _ratio = 0f;

    private AspectRatioFitter _aspectRatioFitter = null;

    public static bool IsPortrait => Screen.width < Screen.height;

    private void Awake()
    {
        _aspectRatioFitter = GetComponent<AspectRatioFitter>();
    }

    private void Update()
    {
        // A zero factor skips the whole update, which also keeps the portrait branch from dividing
        // by zero.
        if (0.0f != _customAdjuster)
        {
            float aspectRatio = Screen.width / ((float)Screen.height);

            float adjuster = _customAdjuster;
            if (UITools.IsPortrait)
            {
                // Example: a 1080x1920 portrait screen gives 0.5625; with _customAdjuster 2 the
                // factor becomes 0.5, so the fitter gets about 0.281.
                adjuster = 1.0f / _customAdjuster;
            }

            aspectRatio = aspectRatio * adjuster;
            if (_aspectRatioFitter.aspectRatio != aspectRatio)
            {
                _aspectRatioFitter.aspectRatio = aspectRatio;
            }
        }
    }
}
