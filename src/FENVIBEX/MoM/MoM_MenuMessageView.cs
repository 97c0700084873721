/*
 * Message popup for the menu views, with a localized label for discarding.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MenuMessageView : MoM_MessagePopup
    {
        #region Fields
        //--------------------------------------------------
        // Fields

        public LocalizedTextNGUI LabelDiscard;

        #endregion Fields
    }
}
