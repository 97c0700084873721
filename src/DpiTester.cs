/*
 * Exposes an Inspector-set device DPI through a static instance, which the most recently awakened
 * component claims.
 */
using UnityEngine;

public class DpiTester : MonoBehaviour
{
    [SerializeField]
    private float _deviceDpi = 96f;

    private static DpiTester _instance = null;

    public static DpiTester Instance => _instance;

    public float DeviceDpi => _deviceDpi;

    private void Awake ()
    {
        _instance = this;
    }
}
