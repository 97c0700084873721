/*
 * Keeps a RectTransform's starting offsets and can pull its top edge down by a fixed bar height
 * while a portrait flag is set, restoring the starting top offset otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class EmulateIosPortraitBar : MonoBehaviour
{
    [SerializeField]
    private float _barHeight = 28f;

    private RectTransform _rectTransform = null;
    private bool _force = true;
    private bool _isPortrait = false;
    private Vector2 _initOffsetMin = Vector2.zero;
    private Vector2 _initOffsetMax = Vector2.zero;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // Offsets are captured once, so each UI update subtracts from the original value instead
        // of stacking on the previous result.
        _initOffsetMin = _rectTransform.offsetMin;
        _initOffsetMax = _rectTransform.offsetMax;

        _force = true; // To force ui update
    }

    private void Update()
    {
    }

    private void _UpdateUI()
    {
        Vector2 offset = _isPortrait ? _barHeight * Vector2.up : Vector2.zero;
        // Only offsetMax moves, so the bottom edge stays put; with a bar of 28 the top offset is
        // 28 units below its starting value in portrait.
        _rectTransform.offsetMax = _initOffsetMax - offset;
    }
}
