/*
 * Generic base for a menu panel that lists item views in a UIGrid and is shown, hidden or toggled
 * through static calls on the instance stored in _instance. Initialize runs once: it stores the
 * instance, hooks the unselect button, creates the item list and hides the panel. CreateNewView
 * instantiates the item prefab, wires its click to OnMiniViewClicked and adds it to the grid and
 * the list. RemoveView undoes each of those steps and destroys the view. Selection, click and
 * tween behaviour are empty virtual hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.Common
{
    public class MenuViewManager<T> : SingletonBehaviour<MenuViewManager<T>>
    {
        public delegate void VisibilityChangedDelegate(bool visibility);
        public event VisibilityChangedDelegate VisibilityChanged;

        /// <summary>
        /// Set in Initialize, and the static methods read this rather than the base singleton slot,
        /// so they do nothing until Initialize has run.
        /// </summary>
        protected static MenuViewManager<T> _instance;

        [SerializeField]
        GameObject _prefabItemView;

        [SerializeField]
        protected UI2DSprite _largeItemView;

        [SerializeField]
        protected LocalizedTextNGUI _itemName;

        [SerializeField]
        GameViewButton _buttonUnselect;

        [SerializeField]
        UIGrid _grid;

        /// <summary>
        /// Created in Initialize with room for 32; it stays null until then, which FindView treats
        /// as no match.
        /// </summary>
        List<MiniViewBase> _items;

        bool _isInitialized;

        public static void ToggleVisibility()
        {
            if(_instance != null)
            {
                _instance.ImplToggleVisibility();
            }
        }

        public static void Show()
        {
            if(_instance != null)
            {
                if(IsVisible || _instance.IsTweening(true))
                {
                    return;
                }
                _instance.ImplShow();
                if(_instance._grid != null)
                {
                    _instance._grid.Reposition();
                }
            }
        }

        public static void Hide()
        {
            if(_instance != null)
            {
                // Hide is ignored when the panel is neither active nor tweening, or while it is
                // already tweening out.
                if(!IsVisible || _instance.IsTweening(false))
                {
                    return;
                }
                _instance.ImplHide();
                if(_instance._grid != null)
                {
                    _instance._grid.Reposition();
                }
            }
        }

        public static bool IsVisible
        {
            get
            {
                // Counts the panel as visible while it is active or while a tween in either
                // direction runs, so Show ignores calls during any fade.
                return _instance != null && (_instance.gameObject.activeInHierarchy || _instance.IsTweening(true) || _instance.IsTweening(false));
            }
        }

        protected virtual bool IsTweening(bool forward)
        {
            return false;
        }

        protected virtual void ImplShow()
        {
            gameObject.SetActive(true);
            SignalVisibilityChanged(true);
        }

        protected virtual void ImplHide()
        {
            gameObject.SetActive(false);
            SignalVisibilityChanged(false);
        }

        protected virtual void ImplToggleVisibility()
        {
            // Toggling checks only the active state and skips the tween checks that Show and Hide
            // make.
            if(gameObject.activeInHierarchy)
            {
                ImplHide();
            }
            else
            {
                ImplShow();
            }
        }

        protected K CreateNewView<K>() where K : MiniViewBase
        {
            // A view can be requested before singleton set-up has run, so initialization happens
            // on demand.
            if(!_isInitialized)
            {
                Initialize();
            }
            if(_prefabItemView == null)
            {
                Debug.LogWarning("No item prefab for this view manager");
                return null;
            }
            if(_grid == null)
            {
                Debug.LogWarning("No grid on this view manager");
                return null;
            }
            GameObject obj = (GameObject)Instantiate(_prefabItemView); 
            K view = obj.GetComponent<K>();
            if(view == null)
            {
                Debug.LogWarningFormat("Game object doesn't have {0} component!", typeof(T));
                return null;
            }
            // Removing before adding keeps a single subscription even if this view was hooked
            // before.
            view.ViewClicked -= OnMiniViewClicked;
            view.ViewClicked += OnMiniViewClicked;
            _grid.AddChild(view.transform);
            _items.Add(view);
            view.transform.localScale = Vector3.one;
            return view;
        }

        protected void RemoveView(MiniViewBase view)
        {
            if(view == null)
            {
                return;
            }

            if(_items != null)
            {
                _items.Remove(view);
            }

            if(_grid != null)
            {
                _grid.RemoveChild(view.transform);
            }

            // Unhooking before Destroy stops a destroyed view from calling back into this manager.
            view.ViewClicked -= OnMiniViewClicked;

            Destroy(view.gameObject);
        }

        protected MiniViewBase FindView(Predicate<MiniViewBase> filter)
        {
            if(_items == null)
            {
                return null;
            }
            return _items.Find(filter);
        }

        protected void SignalVisibilityChanged(bool isVisible)
        {
            if(VisibilityChanged != null)
            {
                VisibilityChanged(isVisible);
            }
        }

        protected override void Initialize()
        {
            if(_isInitialized)
            {
                return;
            }
            _instance = this;
            if(_buttonUnselect != null)
            {
                _buttonUnselect.Clicked -= OnUnselectButtonClicked;
                _buttonUnselect.Clicked += OnUnselectButtonClicked;
            }
            _items = new List<MiniViewBase>(32);
            _isInitialized = true;
            // The panel starts hidden until Show or a toggle turns it on.
            gameObject.SetActive(false);
        }

        protected override void Shutdown()
        {
            if(_buttonUnselect != null)
            {
                _buttonUnselect.Clicked -= OnUnselectButtonClicked;
            }
            if(_prefabItemView != null)
            {
                // With the prefab reference dropped, any later CreateNewView call warns and
                // returns null.
                _prefabItemView = null;
            }
            base.Shutdown();
        }

        protected virtual void OnMiniViewClicked(MiniViewBase miniView)
        {
        }

        protected virtual void SelectMiniView(MiniViewBase miniView, bool tween = true)
        {
        }

        protected virtual void UnselectSelection()
        {
        }

        protected virtual void OnUnselectButtonClicked(GameViewButton button)
        {
        }

        protected static PopupStyle GetStyle()
        {
            PopupStyle style = new PopupStyle();

            return style;
        }

        protected static PopupPlacement GetPlacement()
        {
            // Each call builds a fresh default style, or a placement centred on
            // PopupCenterOn.Center with a zero vector.
            PopupPlacement placement = new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero);

            return placement;
        }
    }
}
