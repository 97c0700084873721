/*
 * A board tile whose visibility is its renderer's enabled flag together with an alpha tween. Awake
 * disables the renderer, so every tile starts hidden. Reveal enables the renderer and fades in,
 * Hide only fades out, and CoroutineMove fades out, moves the tile and fades back in. The
 * TweenAlpha is added lazily on the first Reveal or Hide.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Map tile.
	/// </summary>
	public class MapTile : MonoBehaviour	
	{
		#region Protected Members
		
		protected string _name;
		protected Renderer _renderer;
		protected TweenAlpha _tweenAlpha;
		
		#endregion
		#region Public Properties
		
		public string Name
		{
			get
			{
				return _name;
			}
		}
		
		public bool IsVisible
		{
			get
			{
				if (gameObject.activeInHierarchy)
				{
					// A tile counts as visible only while it is active in the hierarchy and has an
					// enabled renderer. Hide leaves the renderer enabled, so a tile faded out by
					// Hide still reports true here.
					return _renderer != null && _renderer.enabled;
				}
				return false;
			}
		}

		public Bounds TileBounds
		{
			get
			{
				if (_renderer != null)
				{
					return _renderer.bounds;
				}
				// Without a renderer the bounds are empty: centered at the origin with zero size.
				return new Bounds();
			}
		}
		
		#endregion
		#region MonoBehaviour implementation

		void Awake()
		{
			Initialize();
		}
		
		#endregion
		#region Public interface
		
		public virtual void Reveal(bool notify, bool tween)
		{
			if (_renderer == null)
			{
				return;
			}
			if (_tweenAlpha == null)
			{
				InitializeTween();
			}
			if (_tweenAlpha != null)
			{
				if (tween)
				{
					FENVIBEXTools.ResetPlayForward(_tweenAlpha);
				}
				else
				{
					// Without tweening, the alpha jumps straight to the end value.
					_tweenAlpha.value = _tweenAlpha.to;
				}
			}
			_renderer.enabled = true;
			if (notify)
			{
				OnReveal();
			}
		}
		
		public virtual void Hide(bool tween)
		{
			if (_renderer == null)
			{
				return;
			}
			if (_tweenAlpha == null)
			{
				InitializeTween();
			}
			if (_tweenAlpha != null)
			{
				if (tween)
				{
					FENVIBEXTools.ResetPlayReverse(_tweenAlpha);
				}
				else
				{
					_tweenAlpha.value = _tweenAlpha.from;
				}
			}
		}
		
		
		// Turn invisible
		// Change position and rotation
		// Turn visible
		public IEnumerator CoroutineMove(Vector3 worldPos, Quaternion worldRot, bool tween)
		{
			// Turn invisible
			if (tween && _tweenAlpha != null)
			{
				// Forcing the factor to 1 makes the fade-out start from fully opaque. The fades
				// run only if Reveal or Hide already created the tween; otherwise the tile moves
				// instantly.
				_tweenAlpha.tweenFactor = 1;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenAlpha));
			}
			// Move tile
			transform.position = worldPos;
			transform.rotation = worldRot;
			// Turn visible
			if (tween && _tweenAlpha != null)
			{
				_tweenAlpha.tweenFactor = 0;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(_tweenAlpha));
			}
		}

		#endregion
		#region Virtual events
		
		protected virtual void OnReveal()
		{
		}

		#endregion
		#region Private interface

		protected virtual void Initialize()
		{
			_renderer = GetComponent<Renderer>();
			if (_renderer != null)
			{
				_renderer.enabled = false;
			}
		}

		private void InitializeTween()
		{
			if (_tweenAlpha == null)
			{
				_tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
				_tweenAlpha.from = 0;
				_tweenAlpha.to = 1;
				_tweenAlpha.duration = 0.5f;
			}
		}

		#endregion
	}
}
