using TorsaNix.Foundation;
using TorsaNix.UserInterface;
using TorsaNix.Utils;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

public class Connect : MonoBehaviour
{
    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnConnectionSucceeded = new UnityEngine.Events.UnityEvent();

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnConnectionFailed = new UnityEngine.Events.UnityEvent();

    public void AutoConnect()
    {
        System.Action loginSucceeded = () => { if (null != m_OnConnectionSucceeded) { m_OnConnectionSucceeded.Invoke(); } };
        System.Action loginFailed = () => { if (null != m_OnConnectionFailed) { m_OnConnectionFailed.Invoke(); } };
        CoreApplication.Instance.CommunityHub.RequireOnlineStatus(typeof(InternetConnectionWithPrivateScopeTokenRequiredStatus), loginSucceeded, loginFailed, false);
    }

    public void OnConnect(bool silentFailure)
    {
        System.Action loginSucceeded = () => { if (null != m_OnConnectionSucceeded) { m_OnConnectionSucceeded.Invoke(); } };
        System.Action loginFailed = () => { if (null != m_OnConnectionFailed) { m_OnConnectionFailed.Invoke(); } };
        CoreApplication.Instance.CommunityHub.RequireOnlineStatus(typeof(InternetConnectionWithPrivateScopeTokenRequiredStatus), loginSucceeded, loginFailed, silentFailure);
    }
}
