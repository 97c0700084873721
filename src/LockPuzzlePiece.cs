/*
 * Moves a lock puzzle piece along one axis in response to NGUI press and drag callbacks, clamping
 * it between the world positions of two sockets given to SetDragLimits. OnPress records the touch
 * that grabbed the piece, and the drag callbacks respond only to that same touch, raising Selected
 * when a drag starts and Deselected when it ends. Start caches the transform that every drag uses,
 * so it must run before any drag arrives. TweenToSocket and LockPuzzleCompleted switch interaction
 * off, and GetPieceData copies the grid fields into a serializable snapshot.
 */
using System.Collections;

using UnityEngine;

using FENVIBEX.MoM;
using FENVIBEX.Common;

/// <summary>
/// Handles drags for the LockPuzzle pieces.
/// </summary>
public class LockPuzzlePiece : MonoBehaviour
{
	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			// Remembering the pressing touch lets a second finger's drag events be ignored, since
			// each drag callback compares against it.
			mTouch = UICamera.currentTouch;
			mPressed = true;
		}
		else
		{
			mPressed = false;
			mTouch = null;
		}
	}

	public void OnDragStart()
	{
		if (!enabled || mTouch != UICamera.currentTouch || !_isInteractable) return;

		if (!mDragging)
		{
			mDragging = true;

			// Flattening z at the start of a drag keeps the piece on the same depth plane as its
			// sockets while it moves.
			Vector3 temp = mTrans.localPosition;
			temp.z = 0f;
			mTrans.localPosition = temp;

			if (Selected != null)
			{
				Selected(this);
			}
		}
	}

	public void OnDrag(Vector2 delta)
	{
		if (!mDragging || !enabled || mTouch != UICamera.currentTouch || !_isInteractable) return;

		// Drops the off-axis component so the piece only slides one way; a horizontal piece
		// dragged by (5, 3) moves by (5, 0).
		if (Direction == DragDirection.Horizontal)
		{
			delta.y = 0;
		}
		else if (Direction == DragDirection.Vertical)
		{
			delta.x = 0;
		}

		// The delta is applied in local space, but the clamp below works in world space because
		// the limits are socket world positions; with MinDragPos -2, a world x of -2.3 is pulled
		// back to -2.
		mTrans.localPosition += (Vector3)delta;

		Vector3 worldPos = mTrans.position;

		if (Direction == DragDirection.Horizontal)
		{
			if (mTrans.position.x < MinDragPos)
			{
				worldPos.x = MinDragPos;
			}
			else if (mTrans.position.x > MaxDragPos)
			{
				worldPos.x = MaxDragPos;
			}
			mTrans.position = worldPos;
		}
		else if (Direction == DragDirection.Vertical)
		{
			if (mTrans.position.y < MinDragPos)
			{
				worldPos.y = MinDragPos;
			}
			else if (mTrans.position.y > MaxDragPos)
			{
				worldPos.y = MaxDragPos;
			}
			mTrans.position = worldPos;
		}
	}

	public void OnDragEnd()
	{
		if (!enabled || mTouch != UICamera.currentTouch || !_isInteractable) return;

		if (mDragging)
		{
			mDragging = false;

			if (Deselected != null)
			{
				Deselected(this);
			}
		}
	}

	public delegate void SelectedDelegate(LockPuzzlePiece puzzlePiece);

	public delegate void DeselectedDelegate(LockPuzzlePiece puzzlePiece);

	public enum DragDirection
	{
		Horizontal,
		Vertical
	}
	[HideInInspector]
	public float MinDragPos;
	[HideInInspector]
	public float MaxDragPos;
	[HideInInspector]
	public DragDirection Direction;
	[HideInInspector]
	public int PieceNum;

	public event SelectedDelegate Selected;
	public event DeselectedDelegate Deselected;

	public TweenPosition TweenPos;
	public UISprite PuzzleSprite;

	public int PieceLength { get { return _pieceLength; } set { _pieceLength = value; } }
	public int PiecePosX { get { return _piecePosX; } set { _piecePosX = value; } }
	public int PiecePosY { get { return _piecePosY; } set { _piecePosY = value; } }
	public bool IsGoalPiece { get { return _isGoalPiece; } set { _isGoalPiece = value; } }

	// Communication with the lock puzzle
	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected Transform mParent;

	// Logic
	[System.NonSerialized] protected bool mPressed;
	[System.NonSerialized] protected bool mDragging;
	[System.NonSerialized] protected UICamera.MouseOrTouch mTouch;

	bool _isInteractable = true;

	int _pieceLength;
	int _piecePosX;
	int _piecePosY;

	bool _isGoalPiece;

	public void Start()
	{
		mTrans = transform;
	}

	/// <summary>
	/// Horizontal pieces are rotated 90 degrees with the sprite flipped vertically, and vertical
	/// pieces keep their authored pose, so Direction must be set before this call.
	/// </summary>
	public void Initialize()
	{
		if (Direction == DragDirection.Horizontal)
		{
			PuzzleSprite.flip = UIBasicSprite.Flip.Vertically;
			transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
		}
	}

	public void TweenToSocket(LockPuzzleSocket socket)
	{
		StartCoroutine(CoroutineTweenToSocket(socket));
	}

	/// <summary>
	/// The clamp in OnDrag tests the minimum first, so socketMin's coordinate on the drag axis is
	/// expected to be no greater than socketMax's.
	/// </summary>
	public void SetDragLimits(LockPuzzleSocket socketMin, LockPuzzleSocket socketMax)
	{
		if (Direction == DragDirection.Horizontal)
		{
			MinDragPos = socketMin.transform.position.x;
			MaxDragPos = socketMax.transform.position.x;
		}
		else if (Direction == DragDirection.Vertical)
		{
			MinDragPos = socketMin.transform.position.y;
			MaxDragPos = socketMax.transform.position.y;
		}
	}

	public void LockPuzzleCompleted()
	{
		_isInteractable = false;
	}

	/// <summary>
	/// Drags are blocked until the tween finishes so user input cannot fight it; the tween restarts
	/// from the piece's current world position with tweenFactor reset to 0.
	/// </summary>
	IEnumerator CoroutineTweenToSocket(LockPuzzleSocket socket)
	{
		_isInteractable = false;

		TweenPos.worldSpace = true;
		TweenPos.to = socket.transform.position;
		TweenPos.SetStartToCurrentValue();
		TweenPos.tweenFactor = 0;

		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenPos));

		_isInteractable = true;
	}

	/// <summary>
	/// Direction is stored under the name Orientation.
	/// </summary>
	public PuzzlePieceData GetPieceData()
	{
		return new PuzzlePieceData
		{
			PieceLength = _pieceLength,
			PiecePosX = _piecePosX,
			PiecePosY = _piecePosY,
			Orientation = Direction,
			IsGoalPiece = _isGoalPiece
		};
	}

	[System.Serializable]
	public class PuzzlePieceData
	{
		public int PieceLength;
		public int PiecePosX;
		public int PiecePosY;
		public DragDirection Orientation;
		public bool IsGoalPiece;
	}
}
