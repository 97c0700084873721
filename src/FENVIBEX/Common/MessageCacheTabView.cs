/*
 * One turn tab in a message cache view. It shows its turn number, reports clicks through
 * TabClicked, and disables its button while highlighted.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class MessageCacheTabView : MonoBehaviour
    {
        public UILabel LabelTurn;
        public UIButton SpriteButton;

        int _turn;
        bool _isHighlighted;


        public delegate void TabClickedDelegate( MessageCacheTabView tab );
        public event TabClickedDelegate TabClicked;

        public int Turn { get{ return _turn; } }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            // Acts only when the value changes. A highlighted tab disables its button, so the
            // selected tab can't be pressed again.
            set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    if (SpriteButton != null)
                    {
                        SpriteButton.isEnabled = !value;
                    }
                }
            }
        }


        #region Public Methods


        public void Initialize(int turn, GameObject content )
        {
            _turn = turn;

            if( LabelTurn != null )
            {
                LabelTurn.text = turn.ToString( );
            }
        }


        /// <summary>
        /// Raises TabClicked with this tab so a listener can tell which turn was chosen; with no
        /// subscribers it does nothing.
        /// </summary>
        public void OnTabClicked()
        {
            if( TabClicked != null )
            {
                TabClicked( this );
            }
        }


        #endregion
    }
}
