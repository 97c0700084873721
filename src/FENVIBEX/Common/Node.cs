/*
 * A clickable scene element that starts hidden and is shown or hidden with an alpha fade. Awake
 * caches the renderer and collider and adds a TweenAlpha that fades from 0 to 1 over half a
 * second; Start then switches the renderer and collider off. Reveal and Hide set the visibility
 * flag and play the fade forward or backward. OnTweenFinished applies the final renderer state
 * from that flag when the fade ends or is skipped. Subclasses react through OnReveal and
 * OnNodeClicked.
 */
using System.Collections;
using UnityEngine;
using WellFired;

namespace FENVIBEX.Common
{
    public class Node : MonoBehaviour
    {
        [HideInInspector]
        public SpriteRenderer _renderer;
        [HideInInspector]
        public GameViewHighlight Highlight;


        protected Collider _collider;
        protected bool _isVisible;
        /// <summary>
        /// Set by Reveal and never cleared by Hide, so it records whether the node was ever shown,
        /// unlike _isVisible.
        /// </summary>
        protected bool _hasBeenRevealed;
        protected PlayMakerFSM _fsm;


        TweenAlpha _tweenAlpha;
        SpriteRenderer[] _additionalRenderers;
        /// <summary>
        /// Guards Initialize so the lazy calls from NodeSprite and Reveal don't repeat the
        /// component lookups.
        /// </summary>
        bool _initialized;
        Vector3 _focalPointOnPress;
        /// <summary>
        /// The renderer's sorting order as captured by Initialize, before any later change made
        /// through SortingOrder.
        /// </summary>
        int _originalSortingOrder;


        public string Name { get { return gameObject.name; } }
        public bool IsVisible { get { return _isVisible; } }

        /// <summary>
        /// Initializes on demand so the sprite can be read before Awake has run.
        /// </summary>
        public Sprite NodeSprite
        {
            get
            {
                if (_initialized == false)
                {
                    Initialize();
                }

                return _renderer == null ? null : _renderer.sprite;
            }
        }

        public bool HasBeenRevealed
        {
            get
            {
                return _hasBeenRevealed;
            }

            set
            {
                _hasBeenRevealed = value;
            }
        }

        public int OriginalSortingOrder { get { return _originalSortingOrder; } }

        /// <summary>
        /// With no SpriteRenderer, this getter and the SortingOrder getter return null and 0, and
        /// both setters do nothing.
        /// </summary>
        public string SortingLayerName
        {
            get { return _renderer == null ? null : _renderer.sortingLayerName; }
            set { if (_renderer != null) { _renderer.sortingLayerName = value; } }
        }

        public int SortingOrder
        {
            get { return _renderer == null ? 0 : _renderer.sortingOrder; }
            set { if (_renderer != null) { _renderer.sortingOrder = value; } }
        }


#region Public Methods
        public void Reveal( bool notify )
        {
            Reveal( notify, true );
        }

        /// <summary>
        /// The renderer is turned on before the fade so the fade-in is visible. Without a tween, or
        /// before Awake has added one, OnTweenFinished applies the final state at once, with alpha
        /// 1 and all renderers on. The collider turns on immediately rather than when the fade
        /// ends, and OnReveal runs only when notify is true.
        /// </summary>
        public void Reveal( bool notify, bool tween )
        {
            if (_initialized == false)
            {
                Initialize();
            }

            _hasBeenRevealed = true;
            _isVisible = true;

            if ( _renderer != null )
            {
                _renderer.enabled = true;
            }

            if ( _tweenAlpha != null && tween == true )
            {
                _tweenAlpha.ResetPlayForward();
            }
            else
            {
                OnTweenFinished();
            }

            if ( _collider != null )
            {
                _collider.enabled = true;
            }

            if ( notify == true )
            {
                OnReveal();
            }
        }

        public void Hide()
        {
            Hide( true );
        }

        /// <summary>
        /// _isVisible is cleared first so that OnTweenFinished, whether it runs at the end of the
        /// reverse fade or right away, turns the renderers off and sets alpha to 0. The collider is
        /// disabled immediately so the node can't be clicked while fading out, and any highlight
        /// goes back to the pool. HasBeenRevealed is left unchanged.
        /// </summary>
        public void Hide( bool tween )
        {
            _isVisible = false;

            if ( _tweenAlpha != null && tween == true )
            {
                _tweenAlpha.ResetPlayReverse();
            }
            else
            {
                OnTweenFinished();
            }

            if ( _collider != null )
            {
                _collider.enabled = false;
            }

            if ( Highlight != null )
            {
                HighlightPool.ClearHighlight( Highlight );
                Highlight = null;
            }
            
        }

        public void Click()
        {
            OnNodeClicked();
        }

        /// <summary>
        /// Runs as a coroutine on this component, so the object must be active when this is called.
        /// </summary>
        public void MoveTo( Vector3 worldPos, bool tween )
        {
            StartCoroutine( CoroutineMove( worldPos, tween ) );
        }
#endregion // Public Methods

#region Protected Methods
        /// <summary>
        /// Subclasses return false to skip adding an FsmSerializer in Start.
        /// </summary>
        protected virtual bool IsFsmSerialized {  get { return true; } }

        protected virtual void OnNodeClicked()
        {
        }

        protected virtual void OnReveal()
        {
        }
        #endregion

        #region Unity Methods

        /// <summary>
        /// OnTweenFinished is registered as the tween's finish callback, which is how the end of a
        /// fade hands control back to the visibility logic. The child renderer search includes this
        /// object's own SpriteRenderer and any inactive children.
        /// </summary>
        protected virtual void Awake()
        {
            Initialize();
            _tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
            _tweenAlpha.from = 0f;
            _tweenAlpha.to = 1f;
            _tweenAlpha.duration = 0.5f;
            _tweenAlpha.AddOnFinished( OnTweenFinished );

            _additionalRenderers = GetComponentsInChildren<SpriteRenderer>( true );
        }

        /// <summary>
        /// Runs after Awake and switches the renderer and collider off regardless of their state,
        /// so the node stays hidden and unclickable until Reveal is called.
        /// </summary>
        protected virtual void Start()
        {
            if (_renderer != null)
            {
                _renderer.enabled = false;
            }
            if (_collider != null)
            {
                _collider.enabled = false;
            }

            if( IsFsmSerialized == true )
            {
                NGUITools.AddMissingComponent<FsmSerializer>( gameObject );
            }
        }

        /// <summary>
        /// Does nothing after the first run because of _initialized. A BoxCollider keeps its width
        /// and height but gets a depth of 0.01, which makes it nearly flat along z.
        /// </summary>
        protected virtual void Initialize()
        {
            if (_initialized == true)
            {
                return;
            }

            _renderer = GetComponent<SpriteRenderer>();
            _collider = GetComponent<Collider>();

            if (_collider != null)
            {
                BoxCollider boxCollider = _collider as BoxCollider;
                if (boxCollider != null)
                {
                    var size = boxCollider.size;
                    size.z = 0.01f;
                    boxCollider.size = size;
                }
            }


            _fsm = GetComponent<PlayMakerFSM>();

            if( _renderer != null )
            {
                _originalSortingOrder = _renderer.sortingOrder;
            }

            _initialized = true;
        }

        /// <summary>
        /// Applies the sprite only if it has a path. When called before Initialize has cached
        /// _renderer, it looks up the SpriteRenderer directly.
        /// </summary>
        protected void InitializeImage( RuntimeSprite runtimeSprite )
        {
            if( runtimeSprite != null && runtimeSprite.HasPath == true )
            {
                if (_renderer != null)
                {
                    _renderer.sprite = runtimeSprite.Asset;
                }
                else
                {
                    SpriteRenderer renderer = GetComponent<SpriteRenderer>();
                    if (renderer != null)
                    {
                        renderer.sprite = runtimeSprite.Asset;
                    }
                }
            }
        }

#endregion // Unity Methods

#region Coroutines
        /// <summary>
        /// With a tween, sets full opacity, fades out, moves, then fades in from zero, waiting for
        /// each fade to finish. Without a tween, or before Awake has added one, the move is
        /// instant.
        /// </summary>
        IEnumerator CoroutineMove( Vector3 worldPos, bool tween )
        {
            if( tween == true && _tweenAlpha != null )
            {
                _tweenAlpha.tweenFactor = 1f;
                yield return StartCoroutine( _tweenAlpha.CoroutinePlayReverse() );
            }

            transform.position = worldPos;

            if( tween == true && _tweenAlpha != null )
            {
                _tweenAlpha.tweenFactor = 0f;
                yield return StartCoroutine( _tweenAlpha.CoroutinePlayForward() );
            }
        }
#endregion // Coroutines

#region Private Methods
        /// <summary>
        /// Applies the end state from _isVisible. The main renderer is enabled or disabled and its
        /// alpha set to 1 or 0, while the child renderers are only enabled or disabled and their
        /// colors are left unchanged.
        /// </summary>
        private void OnTweenFinished()
        {
            if( _renderer != null )
            {
                _renderer.enabled = _isVisible;

                Color color = _renderer.color;
                color.a     = _isVisible ? 1f : 0f;
                _renderer.color = color;
            }

            if (_additionalRenderers != null)
            {
                for( int i = 0; i < _additionalRenderers.Length; ++i )
                {
                    if( _additionalRenderers[ i ] != null )
                    {
                        _additionalRenderers[ i ].enabled = _isVisible;
                    }
                }
            }
        }
#endregion // Private Methods


    }
}
