/*
 * Turns NGUI press, drag and scroll events and held keys into CameraController calls, with
 * decaying momentum so the camera keeps gliding after input ends. Start makes this object the
 * target for unhandled input and loads the key bindings. The handlers record momentum and scroll
 * impulses, and Update spends them each frame. Presses and drags are ignored while input is
 * disabled or no map tile is revealed.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;

public class UIDraggableCameraNew : MonoBehaviour
{
	public Vector2 scale = Vector2.one;

	public float scrollWheelFactor;

	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;

	public bool smoothDragStart = true;

	public float momentumAmount = 35f;

	public bool InputEnabled;

	private bool mPressed;

	private bool mPinching;

	private Vector2 mMomentum = Vector2.zero;

	/// <summary>
	/// Zoom that builds up from mScroll and is fed to CameraController.Scroll as it decays.
	/// </summary>
	private float mScrollMomentum;

	private Bounds mBounds;

	private float mScroll;

	private bool mDragStarted;

	public Vector2 currentMomentum
	{
		get
		{
			return mMomentum;
		}
		set
		{
			mMomentum = value;
		}
	}

	private int[] _keyCodes;

	private void Start()
	{
		// Receives NGUI events that no other object handles. _keyCodes holds up, down, left,
		// right, zoom in and zoom out in that order, and each falls back to its default when no
		// preference is saved.
		UICamera.fallThrough = gameObject;
		_keyCodes = new int[6];
		_keyCodes[0] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_UP", 119);
		_keyCodes[1] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_DOWN", 115);
		_keyCodes[2] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_LEFT", 97);
		_keyCodes[3] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_RIGHT", 100);
		_keyCodes[4] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_ZOOM_IN", 122);
		_keyCodes[5] = FENVIBEXPlayerPrefs.GetInt("PREF_KEY_ZOOM_OUT", 120);
	}

	public bool ConstrainToPoint(bool immediate)
	{
		return CameraController.ConstrainToBounds(immediate);
	}

	/// <summary>
	/// A press clears momentum and pending scroll and turns the spring off. A release only clears
	/// mPressed, so Update can then apply the momentum that the drags built up.
	/// </summary>
	public void OnPress ( bool isPressed )
	{
		if ( !InputEnabled )
			return;
		if ( MoM_MapTileManager.GetRevealedTileCount() <= 0 )
			return;
		if ( isPressed )
			mDragStarted = false;
		mPressed = isPressed;
		if ( isPressed )
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
			CameraController.SetSpringEnable ( false );
		}
	}

	public void OnDrag ( Vector2 delta )
	{
		if ( mPinching || !InputEnabled )
			return;
		if ( MoM_MapTileManager.GetRevealedTileCount() <= 0 )
			return;
		if ( MoM_Globals.IsShowingMessage )
			return;
		if ( PuzzleViewController.IsVisible )
			return;
		// With smoothDragStart on, the first drag event after each press is dropped and only marks
		// the drag as started.
		if ( smoothDragStart && !mDragStarted )
		{
			mDragStarted = true;
			return;
		}
		// Negated so the view moves against the pointer. With momentumAmount 35, starting from
		// zero, v = (10,0) gives a momentum of 0.67 × 3.5 × 10 = (2.345,0).
		Vector2 v = Vector2.Scale ( delta, -scale );

		CameraController.Drag ( v );
		mMomentum = Vector2.Lerp ( mMomentum, mMomentum + ( v * ( 0.01f * momentumAmount ) ), 0.67f );
		if ( dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToPoint ( true ) )
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
		}
	}

	public void OnScroll ( float delta )
	{
		if ( !base.enabled || !NGUITools.GetActive ( base.gameObject ) )
			return;
		// Reversing direction drops the pending impulse so the new direction takes hold at once;
		// Mathf.Sign(0) is 1, so zero counts as positive.
		if ( Mathf.Sign ( mScroll ) != Mathf.Sign ( delta ) )
			mScroll = 0f;
		mScroll += delta * scrollWheelFactor;
	}

	/// <summary>
	/// mScroll feeds mScrollMomentum and springs to zero. While pressed, the spring stays off;
	/// otherwise leftover drag momentum is applied and dampened, and the return skips the scroll
	/// decay for that frame.
	/// </summary>
	private void Update()
	{
		float time = RealTime.deltaTime;
		if ( InputEnabled )
		{
			ProcessKeyboard( time );
			mScrollMomentum += mScroll;
			mScroll = NGUIMath.SpringLerp( mScroll, 0f, 20f, time );
			if ( Mathf.Abs( mScrollMomentum ) > 0.01f )
			{
				CameraController.Scroll( NGUIMath.SpringLerp( mScrollMomentum, 0f, 20f, time ) );
			}
			else
			{
				mScrollMomentum = 0f;
			}
			if ( mPressed && !mPinching )
			{
				CameraController.SetSpringEnable( false );
			}
			else if ( mMomentum.magnitude > 0.01f )
			{
				CameraController.Drag( NGUIMath.SpringDampen( ref mMomentum, 9f, time ) );
				return;
			}
		}
		else
		{
			mScroll = 0f;
		}
		NGUIMath.SpringDampen( ref mMomentum, 9f, time );
		mScrollMomentum = NGUIMath.SpringLerp( mScrollMomentum, 0f, 20f, time );
	}

	/// <summary>
	/// Returns true for any two touches but zooms only when both the x and the y deltas have
	/// opposite signs. The distance change times 0.001 goes to OnScroll, so going from 100 to 120
	/// apart sends 0.02.
	/// </summary>
	private bool ProcessPinch()
	{
		if ( UICamera.activeTouches.Count != 2 )
		{
			return false;
		}
		UICamera.MouseOrTouch firstTouch = UICamera.activeTouches[0];
		UICamera.MouseOrTouch secondTouch = UICamera.activeTouches[1];
		if ( firstTouch == null || secondTouch == null )
		{
			return false;
		}
		if ( Mathf.Sign( firstTouch.delta.x ) != Mathf.Sign( secondTouch.delta.x ) && Mathf.Sign( firstTouch.delta.y ) != Mathf.Sign( secondTouch.delta.y ) )
		{
			float previousDistance = ( secondTouch.pos - secondTouch.delta - ( firstTouch.pos - firstTouch.delta ) ).magnitude;
			float delta = ( secondTouch.pos - firstTouch.pos ).magnitude - previousDistance;
			OnScroll ( delta * 0.001f );
		}
		return true;
	}

	/// <summary>
	/// Opposite keys cancel. Panning sends a fixed 4 per axis each frame, which OnDrag's negation
	/// turns back toward the key's direction, while zoom is scaled by the frame time.
	/// </summary>
	private void ProcessKeyboard(float deltaTime)
	{
		int vertical = 0;
		int horizontal = 0;
		int zoom = 0;
		if (Input.GetKey((KeyCode)_keyCodes[0]))
		{
			vertical++;
		}
		if (Input.GetKey((KeyCode)_keyCodes[1]))
		{
			vertical--;
		}
		if (Input.GetKey((KeyCode)_keyCodes[3]))
		{
			horizontal++;
		}
		if (Input.GetKey((KeyCode)_keyCodes[2]))
		{
			horizontal--;
		}
		if (Input.GetKey((KeyCode)_keyCodes[4]))
		{
			zoom++;
		}
		if (Input.GetKey((KeyCode)_keyCodes[5]))
		{
			zoom--;
		}
		vertical = Mathf.Clamp(vertical, -1, 1);
		horizontal = Mathf.Clamp(horizontal, -1, 1);
		zoom = Mathf.Clamp(zoom, -1, 1);
		if (vertical != 0 || horizontal != 0)
		{
			// Goes through OnDrag, so the same gates, smooth-start skip and momentum apply as for
			// mouse drags.
			OnDrag(new Vector2(-4 * horizontal, -4 * vertical));
		}
		if (zoom != 0)
		{
			OnScroll(deltaTime * (float)zoom);
		}
	}
}
