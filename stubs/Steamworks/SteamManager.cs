// Stand-in for Steamworks.NET's SteamManager script (global namespace): starts the local Steam stand-in when it wakes.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    /// <summary>True while a SteamManager is alive and started.</summary>
    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(this);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = true;
    }

    private void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
        m_bInitialized = false;
    }
}
