using System;
using UnityEngine;

namespace FENVIBEX.Common
{
    /// <summary>
    /// A popup list whose entries can be refused: every handler of IsItemSelectable is asked with the
    /// entry's itemData, and an entry any of them rejects cannot be chosen.
    /// </summary>
    public class FENVIBEX_UIPopupList : UIPopupList
    {
        public event Func<object, bool> IsItemSelectable;

        protected override bool IsSelectable(int index)
        {
            Func<object, bool> check = IsItemSelectable;
            if (check == null)
            {
                return true;
            }
            object entryData = (itemData != null && index >= 0 && index < itemData.Count) ? itemData[index] : null;
            foreach (Delegate handler in check.GetInvocationList())
            {
                if (!((Func<object, bool>)handler)(entryData))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
