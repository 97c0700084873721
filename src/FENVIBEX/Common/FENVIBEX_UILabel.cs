/*
 * An NGUI label whose minimum width and height, read by NGUI through the overridden minWidth and
 * minHeight, come from two public fields that default to 2 and can be set per instance.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class FENVIBEX_UILabel : UILabel
    {
        public override int minHeight
        {
            get
            {
                return MinHeight;
            }
        }

        public override int minWidth
        {
            get
            {
                return MinWidth;
            }
        }
        
        public int MinHeight = 2;
        public int MinWidth = 2;
    }
}
