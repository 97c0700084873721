/*
 * Drives a newsletter screen made of one global subscribe toggle and a NewsletterList of
 * individual subscriptions, all through web endpoints authenticated by CoreApplication's
 * OAuthGate. Loading the user's state rebuilds the list of available subscriptions first, then
 * ticks the rows that match the user's subscriptions and sets the toggle. Saving sends the toggle
 * state and the ticked subscription ids as separate requests. Every request completes through a
 * callback that either updates the UI or logs the web error.
 */
using TorsaNix.Foundation;
using TorsaNix.Network;
using TorsaNix.Network.RestApi;
using TorsaNix.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NewsletterSubscription : MonoBehaviour
{
    [SerializeField]
    protected Toggle m_SubscribeToggle;

    [SerializeField]
    protected NewsletterList m_NewslettersList;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnSubscriptionSucceeded = new UnityEngine.Events.UnityEvent();

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnSubscriptionFailed = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Refresh subscription list via WebServices and fills the newsletter list.
    /// </summary>
    public void RefreshNewsletterList()
    {
        // The catalogue is always requested in English.
        _RefreshNewsletterList("en");
    }

    /// <summary>
    /// Rebuilds the list from the catalogue endpoint; p_OnListed runs after the response whether or
    /// not it succeeded.
    /// </summary>
    private void _RefreshNewsletterList(string p_Lang = "en", System.Action p_OnListed = null)
    {
        if (null != m_NewslettersList)
        {
            // Rows are removed before the request, so stale entries are not shown while the
            // response is pending.
            m_NewslettersList.ClearList();
            SubscriptionsGetListEndpoint Request = new SubscriptionsGetListEndpoint(p_Lang, CoreApplication.Instance.OAuthGate);
            Request.Execute((UserSubscriptionGetSubscriptionData subScriptionData, WebError webError) =>
            {
                if (null == webError)
                {
                    // NewsletterList makes each row's value the subscription Id and its label the
                    // Description.
                    m_NewslettersList.InitList(subScriptionData.Subscriptions);
                }
                else
                {
                    Debug.LogError($"Error {webError.status} while gathering the list of available subscription newsletter : {webError.error}");
                }
                // This also runs after an error, so a chained _GetUserSubscriptions then matches
                // against an empty list and ticks nothing.
                p_OnListed?.Invoke();
            });
        }
    }

    /// <summary>
    /// Get subscription status available to the user and update the toggles state of subscription list buttons.
    /// </summary>
    public void GetUserNewsletterList()
    {
        if (null != m_NewslettersList)
        {
            // The list is cleared and rebuilt first; the user's subscriptions are fetched
            // once the rebuilt list is in place so FindItemByName can find the items.
            m_NewslettersList.ClearList();
            _RefreshNewsletterList("en", _GetUserSubscriptions);
        }
    }

    private void _GetUserSubscriptions()
    {
        if (null != m_NewslettersList)
        {
            UserSubscriptionsGetListEndpoint Request = new UserSubscriptionsGetListEndpoint(null, CoreApplication.Instance.OAuthGate);
            Request.Execute((UserSubscriptionGetSubscriptionData subScriptionData, WebError webError) =>
            {
                if (null == webError)
                {
                    // All ticks and the toggle are reset before the response is applied, so
                    // subscriptions the user no longer has end up unticked.
                    m_NewslettersList.SetSelectedAll(false);
                    if (null != m_SubscribeToggle)
                    {
                        m_SubscribeToggle.SetIsOnWithoutNotify(false);
                    }

                    for (int i = 0; i < subScriptionData.Subscriptions.Length; ++i)
                    {
                        // Matching is by Description, the same text NewsletterList uses as row
                        // labels; a subscription missing from the catalogue gives -1 and is
                        // skipped.
                        int index = m_NewslettersList.FindItemByName(subScriptionData.Subscriptions[i].Description);
                        if (0 <= index)
                        {
                            m_NewslettersList.SetSelected(index, true);
                        }
                    }

                    if (null != m_SubscribeToggle)
                    {
                        // The toggle is on when the user has at least one subscription or the
                        // account's newsletter flag is true; zero subscriptions with a null flag
                        // give false.
                        bool subscribed = 0 < subScriptionData.Subscriptions.Length || (CoreApplication.Instance.OAuthGate.UserDetails.Newsletter.HasValue && CoreApplication.Instance.OAuthGate.UserDetails.Newsletter.Value);
                        m_SubscribeToggle.SetIsOnWithoutNotify(subscribed);
                    }
                }
                else
                {
                    // On error the list and toggle keep whatever state they had before the
                    // request.
                    Debug.LogError($"Error {webError.status} while gathering newsletter for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' : {webError.error}");
                }
            });
        }
    }

    /// <summary>
    /// Sends two independent requests, the global toggle state and the ticked ids, with no ordering
    /// between them; each logs its own result.
    /// </summary>
    public void SetUserNewsletterList()
    {
        if (null != m_SubscribeToggle)
        {
            UserEmailNewsletterUpdateSubscriptionEndpoint Request = new UserEmailNewsletterUpdateSubscriptionEndpoint(m_SubscribeToggle.isOn, CoreApplication.Instance.OAuthGate);
            Request.Execute((WebError webError) =>
            {
                if (null == webError)
                {
                    Debug.Log($"Newsletters subscription setting for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' has been updated to {m_SubscribeToggle.isOn}");
                }
                else
                {
                    Debug.LogError($"Error {webError.status} while updating newsletters subscription for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' : {webError.error}");
                }
            });
        }

        if (null != m_NewslettersList)
        {
            // SelectedList yields the ticked rows' values, which are subscription Ids.
            UserSubscriptionsEditSubscriptionsEndpoint Request = new UserSubscriptionsEditSubscriptionsEndpoint(m_NewslettersList.SelectedList, null, CoreApplication.Instance.OAuthGate);
            Request.Execute((WebError webError) =>
            {
                if (null == webError)
                {
                    Debug.Log($"Newsletters subscriptions for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' : has been updated");
                }
                else
                {
                    Debug.LogError($"Error {webError.status} while gathering newsletter for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' : {webError.error}");
                }
            });
        }
    }

    public void OnSubscribe()
    {
        if (null != m_SubscribeToggle)
        {
            _OnSubscribe(m_SubscribeToggle.isOn);
        }
    }

    private void _OnSubscribe(bool p_State)
    {
        // Sends the ticked ids when subscribing, an empty id array otherwise.
        UserSubscriptionsEditSubscriptionsEndpoint Request = (p_State && null != m_NewslettersList)
            ? new UserSubscriptionsEditSubscriptionsEndpoint(m_NewslettersList.SelectedList, null, CoreApplication.Instance.OAuthGate)
            : new UserSubscriptionsEditSubscriptionsEndpoint(new int[0], null, CoreApplication.Instance.OAuthGate);
        // Example: with ids 3 and 7 ticked but the toggle off, an empty id array is sent instead
        // of [3, 7].
        Request.Execute((WebError webError) =>
        {
            if (null == webError)
            {
                Debug.Log($"Updated newsletters subscriptions for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}'");
            }
            else
            {
                Debug.LogError($"Error {webError.status} while updating newsletters subscriptions for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' : {webError.error}");
            }
        });
    }

    public void OnGetNewsletterSubscriptions()
    {
        _OnGetNewsletterSubscriptions();
    }

    private void _OnGetNewsletterSubscriptions()
    {
        UserSubscriptionsGetListEndpoint Request = new UserSubscriptionsGetListEndpoint(null, CoreApplication.Instance.OAuthGate);
        Request.Execute((UserSubscriptionGetSubscriptionData subScriptionData, WebError webError) =>
        {
            if (null == webError)
            {
                // Starting from null, the first append yields just the name, so names A and B
                // become "A, B"; with no subscriptions the count is 0 and the list text is empty.
                string subscribedListString = null;
                for (int i = 0; i < subScriptionData.Subscriptions.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(subscribedListString))
                    {
                        subscribedListString += ", ";
                    }
                    subscribedListString += subScriptionData.Subscriptions[i].Name;
                }

                Debug.Log($"User '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}' has subscribed to {subScriptionData.Subscriptions.Length} newsletter(s) : {subscribedListString}");
            }
            else
            {
                Debug.LogError($"Error {webError.status} while gathering newsletters subscription for user '{CoreApplication.Instance.OAuthGate.UserDetails.LoginName}': {webError.error}");
            }
        });
    }
}
