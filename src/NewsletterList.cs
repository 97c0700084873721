/*
 * Specialises the generic list for subscription records, giving each row the subscription's Id as
 * value and its Description as label instead of position and ToString.
 */
using TorsaNix.Network.RestApi;
using UnityEngine;
using UnityEngine.UI;

public class NewsletterList : ListBehaviour<UserSubscriptionGetSubscriptionData.Subscription>
{
    public override void InitList(in UserSubscriptionGetSubscriptionData.Subscription[] p_DataList)
    {
        if (null != m_ScrollRect && null != m_ScrollRect.content)
        {
            for (int i = 0; i < p_DataList.Length; ++i)
            {
                CreateListItem(i, p_DataList[i].Id, p_DataList[i].Description);
            }
        }
    }
}
