/*
 * Drives one draggable picture-puzzle tile under NGUI input. A press raises ClickedPiece and
 * starts a drag on a plane through the press point. Each drag sample moves the tile by the change
 * in ray hit, and release raises LetGoPiece. Drag-over and drag-out raise HoverPiece so a listener
 * can track swap targets. Returning home tweens from the current spot to RestPosition, and
 * IsTweening blocks presses until DoneTweening clears it. The events are invoked without null
 * checks, so handlers must be attached before input arrives.
 */
using System;
using UnityEngine;

public class PicturePuzzlePiece : MonoBehaviour
{
  public delegate void ClickedDelegate(PicturePuzzlePiece piecePressed);
  public delegate void HoverPieceDelegate(PicturePuzzlePiece pieceHovered);
  public delegate void LetGoPieceDelegate(PicturePuzzlePiece pieceLetGo);

  private bool _isInteractable;
  [HideInInspector]
  public Vector3 RestPosition;
  [HideInInspector]
  public bool IsSwappablePiece;
  [HideInInspector]
  public int StartingPieceNum;
  [HideInInspector]
  public int Index;
  public MeshRenderer TileMesh;
  public TweenPosition TweenPos;
  public BoxCollider PuzzlePieceCollider;
  private UIWidget _puzzleWidget;
  [SerializeField]
  private bool _isTweening;
  public UIPanel panelRegion;
  /// <summary>
  /// Drag state: the plane fixed at press time, the accumulated target world position, the last ray
  /// hit, the touch that owns the drag, and whether the first drag sample has arrived.
  /// </summary>
  private Plane mPlane;
  private Vector3 mTargetPos;
  private Vector3 mLastPos;
  private Bounds mBounds;
  private int mTouchID;
  private bool mStarted;
  private bool mPressed;
  /// <summary>
  /// Multiplies drag deltas in local space, and its zero z keeps drags from moving the tile in
  /// local depth.
  /// </summary>
  private Vector3 scale = new Vector3(1f, 1f, 0f);

  public event PicturePuzzlePiece.ClickedDelegate ClickedPiece;

  public event PicturePuzzlePiece.LetGoPieceDelegate LetGoPiece;

  public event PicturePuzzlePiece.HoverPieceDelegate HoverPiece;

  public bool IsTweening
  {
    get => this._isTweening;
    set => this._isTweening = value;
  }

  /// <summary>
  /// Caches the widget whose alpha is dimmed on press and restored on release.
  /// </summary>
  private void Start() => this._puzzleWidget = this.gameObject.GetComponent<UIWidget>();

  /// <summary>
  /// Places the tile at RestPosition first, so the tween below runs from and to the same point. It
  /// still sets IsTweening until DoneTweening is called.
  /// </summary>
  public void Initialize()
  {
    this.transform.localPosition = this.RestPosition;
    this.TweenToRestPosition();
    this.PuzzlePieceCollider = this.gameObject.GetComponent<BoxCollider>();
  }

  private void OnPress(bool pressed)
  {
    float timeScale = Time.timeScale;
    // Ignores input while time is nearly frozen (below 0.01 but not exactly 0), while the
    // component is disabled, or while the object is inactive.
    if (timeScale < 0.01f && timeScale != 0f || !this.enabled || !NGUITools.GetActive(this.gameObject))
      return;
    if (pressed)
    {
      // A tile in motion can't be grabbed, and no event is raised.
      if (this.IsTweening)
        return;
      // ClickedPiece and the dimming happen on every press, even from a second touch. Only the
      // first press claims the drag below.
      this.ClickedPiece(this);
      this._puzzleWidget.alpha = 0.75f;
      if (this.mPressed)
        return;
      this.mTouchID = UICamera.currentTouchID;
      this.mPressed = true;
      this.mStarted = false;
      // Snaps the tile and resets mTargetPos to where it now sits, so Move accumulates from the
      // real position.
      this.CancelMovement();
      Transform cachedTransform = UICamera.currentCamera.transform;
      // The plane faces back along the panel's rotation, or the camera's when there is no panel,
      // and passes through the press point, so later rays land at the same depth.
      this.mPlane = new Plane((this.panelRegion == null ? cachedTransform.rotation : this.panelRegion.cachedTransform.rotation) * Vector3.back, UICamera.lastWorldPosition);
    }
    else
    {
      // Only the touch that started the drag can end it.
      if (!this.mPressed || this.mTouchID != UICamera.currentTouchID)
        return;
      this.LetGoPiece(this);
      this._puzzleWidget.alpha = 1f;
      this.mPressed = false;
    }
  }

  protected void OnDragOver(GameObject obj)
  {
    // Hover is raised unless the tile is tweening and not swappable, so a swappable tile still
    // reports hover while it tweens.
    if (this.IsTweening && !this.IsSwappablePiece)
      return;
    this.HoverPiece(this);
  }

  protected virtual void OnDragOut(GameObject obj)
  {
    // Only idle, swappable tiles report drag-out. The hover target becomes the tile now under the
    // pointer, or null over empty space.
    if (this.IsTweening || !this.IsSwappablePiece)
      return;
    PicturePuzzlePiece component = UICamera.hoveredObject == null ? null : UICamera.hoveredObject.GetComponent<PicturePuzzlePiece>();
    if (component == null)
      this.HoverPiece(null);
    else
      this.HoverPiece(component);
  }

  private void OnDrag(Vector2 delta)
  {
    if (!this.mPressed || this.mTouchID != UICamera.currentTouchID || !this.enabled || !NGUITools.GetActive(this.gameObject))
      return;
    // Tells NGUI to decide from how far this touch has moved whether it still counts as a click.
    UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
    Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
    float enter = 0.0f;
    // When the ray misses the plane, the sample is dropped and the tile does not move.
    if (!this.mPlane.Raycast(ray, out enter))
      return;
    Vector3 point = ray.GetPoint(enter);
    Vector3 worldDelta = point - this.mLastPos;
    this.mLastPos = point;
    // The first sample only records mLastPos. Its delta is zeroed so the tile does not jump by the
    // distance from an older last position.
    if (!this.mStarted)
    {
      this.mStarted = true;
      worldDelta = Vector3.zero;
    }
    // Converts the delta to local space, zeroes local z through scale, and converts back. For
    // example, world delta (3, 2, 1) on an unrotated tile becomes (3, 2, 0).
    if (worldDelta.x != 0f || worldDelta.y != 0f)
    {
      worldDelta = this.gameObject.transform.InverseTransformDirection(worldDelta);
      worldDelta.Scale(this.scale);
      worldDelta = this.gameObject.transform.TransformDirection(worldDelta);
    }
    this.Move(worldDelta);
  }

  /// <summary>
  /// With a panel, the accumulated mTargetPos is applied, then the local position is rounded to
  /// whole units and set to local z -10. Without a panel, the world delta is added directly with no
  /// rounding.
  /// </summary>
  private void Move(Vector3 worldDelta)
  {
    if (this.panelRegion != null)
    {
      this.mTargetPos += worldDelta;
      this.gameObject.transform.position = this.mTargetPos;
      Vector3 localPosition = this.gameObject.transform.localPosition;
      localPosition.x = Mathf.Round(localPosition.x);
      localPosition.y = Mathf.Round(localPosition.y);
      localPosition.z = -10f;
      this.gameObject.transform.localPosition = localPosition;
    }
    else
      this.gameObject.transform.position += worldDelta;
  }

  /// <summary>
  /// Snaps the tile to whole local units at z 0, then restarts mTargetPos from there. For example,
  /// local (12.6, -3.4, -10) becomes (13, -3, 0).
  /// </summary>
  private void CancelMovement()
  {
    Vector3 localPosition = this.gameObject.transform.localPosition;
    localPosition.x = Mathf.RoundToInt(localPosition.x);
    localPosition.y = Mathf.RoundToInt(localPosition.y);
    localPosition.z = 0.0f;
    localPosition.z = Mathf.RoundToInt(localPosition.z);
    this.gameObject.transform.localPosition = localPosition;
    this.mTargetPos = this.gameObject.transform.position;
  }

  /// <summary>
  /// Tweens in local space from wherever the tile is now. IsTweening stays true until something
  /// calls DoneTweening, because nothing here clears it.
  /// </summary>
  private void TweenToPosition(Vector3 endPos)
  {
    this.IsTweening = true;
    this.TweenPos.to = endPos;
    this.TweenPos.from = this.transform.localPosition;
    FENVIBEXTools.ResetPlayForward(this.TweenPos);
  }

  public void TweenToRestPosition() => this.TweenToPosition(this.RestPosition);

  public void DoneTweening() => this.IsTweening = false;
}
