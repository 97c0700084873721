/*
 * Subscribes to a ResponsivePopUp's update-finished event so this object can react after the popup
 * updates, and records the transform's starting scale; the subscription is removed when the
 * application quits.
 */
using TorsaNix.Foundation;
using TorsaNix.UserInterface;
using UnityEngine;

public class MatchScale : MonoBehaviour
{
    [SerializeField]
    private ResponsivePopUp _srcPopup;

    private Vector3 _srcTransformScale = Vector3.one;

    private Vector3 _transformInitScale = Vector3.one;
    private Transform _transform = null;

    private void Awake()
    {
        _transform = transform;
        // Captured once, before any popup update can fire.
        _transformInitScale = _transform.localScale;

        if (_srcPopup != null)
        {
            _srcPopup.OnUpdateFinished += UpdateScale;
        }
    }

    void OnApplicationQuit()
    {
        if (_srcPopup != null)
        {
            _srcPopup.OnUpdateFinished -= UpdateScale;
        }
    }

    private void UpdateScale()
    {
    }
}
