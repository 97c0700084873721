using UnityEngine;

namespace FENVIBEX.Common
{
    /// <summary>
    /// A popup list whose open list scrolls, for long lists such as the screen resolutions; choosing,
    /// the value and closing work as in any popup list.
    /// </summary>
    public class UIScrollablePopupList : UIPopupList
    {
    }
}
