using UnityEngine;




namespace FENVIBEX.MoM
{
	/// <summary>
	/// A draggable piece of the tower puzzle; it raises events when grabbed and released and leaves
	/// zone bookkeeping to its listeners.
	/// </summary>
	public class TowerPuzzlePiece : MonoBehaviour
	{
		public delegate void ClickedDelegate(TowerPuzzlePiece piecePressed);
		public event TowerPuzzlePiece.ClickedDelegate ClickedPiece;

		public delegate void LetGoPieceDelegate(TowerPuzzlePiece pieceLetGo);
		public event TowerPuzzlePiece.LetGoPieceDelegate LetGoPiece;
		#region Public Variables

		[HideInInspector]
		public Vector3 RestPosition; // The resting place for this tile

		[HideInInspector]
		public TowerPuzzleZone CurZone; // The tower we are currently in.

		[HideInInspector]
		public bool IsSelectable; // Determines if I can be grabbed, because I am on top

		public int TowerPieceNum; // In which order does this puzzle go. More value = Bigger component of the structure, less value needs to be on the bottom

		public MeshRenderer TileMesh; // Referance to mesh renderere, used to swap texture on the 3d models

		public TweenPosition TweenPos; // Reference to the tween popsition component

		public BoxCollider PuzzlePieceCollider; // Collider to grab onto
		#endregion

		/// <summary>Private Variables.</summary>
		#region Puzzle Drag and Drop Variables
		private UIWidget		_puzzleWidget; // The Part of the slide puzzle that is rendered on screen
		public	UIPanel		panelRegion;
		private	Plane			mPlane;
		private Vector3			mTargetPos;
		private	Vector3			mLastPos;
		private Bounds			mBounds;
		private	int				mTouchID;
		private bool			mStarted;
		private	bool			mPressed;
		private	Vector3			scale = new Vector3(1, 1, 0);
		#endregion

		private void Start()
		{
			_puzzleWidget = gameObject.GetComponent<UIWidget>();
		}

		public void Initialize()
		{
			TweenToRestPosition();
		}

		/// <summary>React to being pressed.</summary>
		private void OnPress(bool pressed)
		{
			// Ignores input while time is slowed to near zero, but still accepts it when the game
			// is fully paused at exactly zero.
			if ((Time.timeScale < 0.01f) && (Time.timeScale != 0f)) { return; }
			if (enabled && NGUITools.GetActive(gameObject))
			{
				if (pressed)
				{
					// Only the top piece of a zone may be grabbed; the release branch below then
					// stays off because mPressed is never set.
					if (!IsSelectable) { return; }
					// Raised with no null check, so a press on a selectable piece throws unless
					// some listener has subscribed.
					ClickedPiece(this);
					_puzzleWidget.alpha = 0.75f; // Fade when grabbed

					if (!mPressed)
					{
						// Remembers which touch grabbed the piece so that drags and releases from
						// other touches are ignored.
						mTouchID = UICamera.currentTouchID;
						mPressed = true;
						mStarted = false;

						// Prevent the same tile from being picked up again
						CancelMovement();

						// Create a plane using the hitposition of a widget
						Transform t = UICamera.currentCamera.transform;
						// The drag plane faces the panel when one is set, otherwise the camera,
						// and passes through the point the press hit.
						mPlane = new Plane( (panelRegion != null) ? (panelRegion.cachedTransform.rotation * Vector3.back) : (t.rotation * Vector3.back), UICamera.lastWorldPosition);
					}
				}
				else if (mPressed && mTouchID == UICamera.currentTouchID)
				{
					// Raised with no null check, like ClickedPiece, so a listener must be
					// subscribed before a piece is released.
					LetGoPiece(this);
					_puzzleWidget.alpha = 1f; // Revert alpha when object is letgo
					mPressed = false;
				}
			}
		}

		/// <summary>Drag the tile.</summary>
		private void OnDrag(Vector2 delta)
		{
			// A drag counts only while this same touch is still held and the piece is active.
			if (mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive(gameObject))
			{
				UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

				Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
				float dist = 0f;

				if (mPlane.Raycast(ray, out dist))
				{
					Vector3 currentPos = ray.GetPoint(dist);
					Vector3 offset = currentPos - mLastPos;
					mLastPos = currentPos;

					// The first raycast hit only seeds mLastPos, so the piece does not jump by the
					// distance from a stale earlier point.
					if (!mStarted)
					{
						mStarted = true;
						offset = Vector3.zero;
					}

					if (offset.x != 0f || offset.y != 0f)
					{
						offset = gameObject.transform.InverseTransformDirection(offset);
						// Scale (1,1,0) drops the local z part of the drag, so the piece only
						// slides in its own x/y plane.
						offset.Scale(scale); // Restricting movments on the x,y,z axis'
						offset = gameObject.transform.TransformDirection(offset);
					}

					// Adjust the position of the object
					Move(offset);
				}
			}
		}

		/// <summary>Move the tile in the specified delta, making sure that nothing gets in the way.</summary>
		private void Move(Vector3 worldDelta)
		{
			if (panelRegion != null)
			{
				// Accumulates into mTargetPos rather than the transform, so rounding the local
				// position below does not lose fractional drag.
				mTargetPos += worldDelta;
				transform.position = mTargetPos;
				Vector3 pos = transform.localPosition;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				// A fixed local z of -20 keeps the dragged piece in front while it moves;
				// CancelMovement puts z back to 0.
				pos.z = -20f;
				transform.localPosition = pos;
			}
			else
			{
				transform.position += worldDelta;
			}
		}

		/// <summary>Cancel all movement.</summary>
		private void CancelMovement()
		{
			// Round the local coordinates
			Vector3 pos = transform.localPosition;
			pos.x = Mathf.RoundToInt(pos.x);
			pos.y = Mathf.RoundToInt(pos.y);
			pos.z = 0f;

			pos.z = Mathf.RoundToInt(pos.z);
			transform.localPosition = pos;

			// mTargetPos must match the rounded position, or the next Move would start from an old
			// target and jump.
			mTargetPos = transform.position;
		}

		/// <summary>
		/// Tweens to target position
		/// </summary>
		private void TweenToPosition(Vector3 endPos)
		{
			// RestPosition is assigned as a local position by the zone, which matches TweenPos,
			// since it starts from localPosition.
			TweenPos.to = endPos;
			TweenPos.from = transform.localPosition;

			FENVIBEXTools.ResetPlayForward(TweenPos);
		}

		/// <summary>
		/// Tweens back to the resting position
		/// </summary>
		public void TweenToRestPosition()
		{
			TweenToPosition(RestPosition);
		}
	}
}
