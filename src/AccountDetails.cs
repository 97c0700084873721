using TorsaNix.Network;
using TorsaNix.UserInterface;
using TorsaNix.Utils;
using UnityEngine;
using TorsaNix.Network.RestApi;
using TorsaNix.Foundation;

#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

public class AccountDetails : MonoBehaviour
{
    protected UserAccountContent m_UserAccountContent;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnUserCloseAccount = new UnityEngine.Events.UnityEvent();

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnUserLogOut = new UnityEngine.Events.UnityEvent();

    private void Awake()
    {
        if (null == m_UserAccountContent)
        {
            // Create abstract user account object
            m_UserAccountContent = new UserAccountContent();

            // Listen to close account button content to trigger events call
            m_UserAccountContent.UserAccountDidClose += OnUserCloseAccount;

            // Listen to log out button content to trigger events call
            m_UserAccountContent.UserDidLogOut += OnUserLoggedOut;
        }
    }

    public void OnAccountDetails()
    {
    }

    private void OnUserCloseAccount()
    {
        if (null != m_OnUserCloseAccount)
        {
            m_OnUserCloseAccount.Invoke();
        }

        CoreApplication.Instance.CommunityHub.RemoveContent(m_UserAccountContent);
    }

    private void OnUserLoggedOut()
    {
        if (null != m_OnUserLogOut)
        {
            m_OnUserLogOut.Invoke();
        }

        CoreApplication.Instance.CommunityHub.RemoveContent(m_UserAccountContent);
    }
}
