/*
 * Displays one item node in the item list, showing its image and a border frame chosen by the
 * item's type.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

namespace FENVIBEX.MoM
{
    [RequireComponent(typeof(UIDragScrollView))]
    public class MoM_ItemMiniView : MiniViewBase<MoM_NodeItem>
    {
        #region Fields
        //--------------------------------------------------
        // Fields

        UIDragScrollView _dragScrollView;
        [SerializeField]
        UI2DSprite _sprite;

        [SerializeField]
        UISprite _spriteBorder;
        #endregion Fields


        #region Protected Functions
        //--------------------------------------------------
        // Protected Functions

        protected override void LoadModel()
        {
            // The drag component is fetched once and wired to the enclosing scroll view, so
            // dragging an item scrolls the list instead of being swallowed.
            if (_dragScrollView == null)
            {
                _dragScrollView = this.GetComponent<UIDragScrollView>();
                if (_dragScrollView != null)
                {
                    _dragScrollView.scrollView = this.GetComponentInParent<UIScrollView>();
                }
            }

            // Needs both a sprite and a model. The collider is resized to the new image so the
            // click area matches what is drawn.
            if (_sprite != null && _model != null)
            {
                _sprite.autoResizeBoxCollider = true;
                _sprite.sprite2D = _model.ItemImage;
                _sprite.ResizeCollider();

                if (_spriteBorder != null)
                {
                    // The frame sprite name is the type's enum name with "Frame" added to the end.
                    _spriteBorder.spriteName = _model.Model.Type.ToString() + "Frame";
                }
            }
        }
        #endregion Protected Functions
    }
}
