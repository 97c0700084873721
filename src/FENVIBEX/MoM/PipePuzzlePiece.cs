/*
 * Drives a single pipe-puzzle tile: it turns NGUI press, drag and hover callbacks into
 * ClickedPiece, LetGoPiece and HoverPiece events, and drags the tile on a plane fixed at press
 * time. Rotation and return-to-rest moves play through TweenRotation and TweenPosition. IsTweening
 * blocks new presses until DoneTweening clears it. Each SetRotation call records the new
 * Orientation and rebuilds ValidConnections, the four-entry list of open sides. GetPieceData
 * packages only type and orientation. Initialize needs RestPosition set first, and the piece needs
 * a SetRotation call before ValidConnections reflects its type.
 */
namespace FENVIBEX.MoM
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using FENVIBEX.MoM;

    public class PipePuzzlePiece : MonoBehaviour
    {
        private bool _isInteractable = false;
        [HideInInspector]
        public Vector3 RestPosition = new Vector3(0,0,0);
        [HideInInspector]
        public bool IsSwappablePiece = false;
        public int Index;
        public UISprite TileSprite = null;
        public TweenPosition TweenPos = null;
        public TweenRotation TweenRot = null;
        public BoxCollider PuzzlePieceCollider = null;
        public PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type PieceType;
        public PipePuzzleManager.PuzzlePipeData.PipeOrientation Orientation = PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0;
        private UIWidget _puzzleWidget = null;
        private bool _isTweening = false;
        /// <summary>
        /// Four flags, one per side, rebuilt only by UpdateDirections. Entries 0 and 2 are a pair
        /// of opposite sides, as are 1 and 3, going by the straight piece.
        /// </summary>
        public List<bool> ValidConnections;
        [HideInInspector]
        public bool HasBeenVisited = false;

        public event ClickedDelegate ClickedPiece = null;
        public delegate void ClickedDelegate(PipePuzzlePiece piecePressed);
        public event LetGoPieceDelegate LetGoPiece = null;
        public delegate void LetGoPieceDelegate(PipePuzzlePiece pieceLetGo);
        public event HoverPieceDelegate HoverPiece = null;
        public delegate void HoverPieceDelegate(PipePuzzlePiece pieceHovered);

        public UIPanel panelRegion;

        /// <summary>
        /// Drag plane built on press. It faces back from the panel's or camera's rotation and
        /// passes through the pressed world point.
        /// </summary>
        private Plane mPlane;
        private Vector3 mTargetPos;
        private Vector3 mLastPos;
        private Bounds mBounds;
        /// <summary>
        /// Touch that started the drag. Drag and release events from any other touch are ignored.
        /// </summary>
        private int mTouchID;
        /// <summary>
        /// False until the first OnDrag after a press. That first event only records mLastPos, so
        /// the tile does not jump by a stale offset.
        /// </summary>
        private bool mStarted;
        private bool mPressed;
        /// <summary>
        /// Zero z scale removes any motion along the tile's own local z axis during a drag.
        /// </summary>
        private Vector3 scale = new Vector3(1f, 1f, 0f);

        /// <summary>
        /// Set by TweenToPosition and by animated SetRotation. In the shown code only DoneTweening
        /// clears it. While it is true, presses are ignored.
        /// </summary>
        public bool IsTweening
        {
            get { return this._isTweening; }
            set { this._isTweening = value; }
        }

        private void Start()
        {
            this._puzzleWidget = base.gameObject.GetComponent<UIWidget>();
        }

        public void HighlightPiece(Color color)
        {
            this.TileSprite.color = color;
        }

        public void ClearHighlight()
        {
            this.TileSprite.color = Color.white;
        }

        public void Initialize()
        {                     
            // Snapping first makes the following tween run from RestPosition to RestPosition, so
            // nothing visibly moves, but IsTweening still goes true.
            this.gameObject.transform.localPosition = this.RestPosition;
            this.TweenToRestPosition();
            this.PuzzlePieceCollider = base.gameObject.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Returns a new PipeTileData with only orientation and type copied. Position and Index are
        /// not included.
        /// </summary>
        public PipePuzzleManager.PuzzlePipeData.PipeTileData GetPieceData()
        {
            PipePuzzleManager.PuzzlePipeData.PipeTileData data = new  PipePuzzleManager.PuzzlePipeData.PipeTileData();
            data.PieceOrientation = this.Orientation;
            data.PieceType = this.PieceType;

            return data;        
        }

        private void OnPress(bool pressed)
        {
            float timeScale = Time.timeScale;
            // Presses are ignored only when time is slowed to between 0 and 0.01. For example,
            // 0.005 is rejected, while a full pause of exactly 0 still lets presses through.
            if (timeScale < 0.01f && timeScale != 0.0f)  
            {
                return;
            }


            if (!(base.enabled && NGUITools.GetActive(base.gameObject)))
            {
                return;
            }
            if (pressed)
            {
                // Both the click event and the drag setup are skipped while a move or rotation
                // tween is running.
                if (!this.IsTweening)
                {
                    //Handle Piece Clicked
                    this.ClickedPiece.Invoke(this);
                    this._puzzleWidget.alpha = 0.75f;
                    // Only the first press of a drag records the touch. A second touch pressing
                    // the same tile does not take the drag over.
                    if (!this.mPressed)
                    {
                        this.mTouchID = UICamera.currentTouchID;
                        this.mPressed = true;
                        this.mStarted = false;
                        // Rounds the local position to whole units, sets z to 0 and seeds
                        // mTargetPos from it, so the drag starts from a clean grid-aligned point.
                        this.CancelMovement();
                        Transform t = UICamera.currentCamera.transform;
                        // With panelRegion set, the plane follows the panel's rotation. Otherwise
                        // it uses the UI camera's.
                        this.mPlane = new Plane(((this.panelRegion != null) ? this.panelRegion.cachedTransform.rotation : t.rotation) * Vector3.back, UICamera.lastWorldPosition);
                    }
                    return;
                }
                return;
            }
            else if (this.mPressed && (this.mTouchID == UICamera.currentTouchID))
            {               

                //Handle Piece Released
                this.LetGoPiece.Invoke(this);
                this._puzzleWidget.alpha = 1;
                this.mPressed = false;
            }
        }

        protected void OnDragOver(GameObject obj)
        {
            // Reports this tile as hovered while it is idle, or at any time when it is swappable.
            if (!this.IsTweening || this.IsSwappablePiece)
            {
                this.HoverPiece.Invoke(this);
            }
        }

        protected virtual void OnDragOut(GameObject obj)
        {
            if (this.IsTweening || !this.IsSwappablePiece)
            {
                return;
            }
            // On drag out, the piece now under the pointer is reported instead. Null means the
            // pointer left every tile.
            PipePuzzlePiece pipePiece = (UICamera.hoveredObject != null) ? UICamera.hoveredObject.GetComponent<PipePuzzlePiece>() : null;
            if (pipePiece == null)
            {
                this.HoverPiece.Invoke(null);
                return;
            }
            this.HoverPiece.Invoke(pipePiece);
        }

        private void OnDrag(Vector2 delta)
        {
            if (this.mPressed && (this.mTouchID == UICamera.currentTouchID) && (base.enabled && NGUITools.GetActive(base.gameObject)))
            {
                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
                Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
                float dist = 0f;
                // If the ray runs parallel to or away from the plane, Raycast fails and the event
                // moves nothing.
                if (this.mPlane.Raycast(ray, out dist))
                {
                    Vector3 currentPos = ray.GetPoint(dist);
                    Vector3 diff = currentPos - this.mLastPos;
                    this.mLastPos = currentPos;
                    if (this.mStarted)
                    {
                        if ((diff.x != 0f) || (diff.y != 0f))
                        {
                            // The world delta is taken into local space, its local z is zeroed by
                            // scale, and it is turned back into world space.
                            diff = base.gameObject.transform.InverseTransformDirection(diff);
                            diff.Scale(this.scale);
                            diff = base.gameObject.transform.TransformDirection(diff);
                        }
                    }
                    else
                    {
                        this.mStarted = true;
                        diff = Vector3.zero;
                    }
                    this.Move(diff);
                }
            }
        }

        private void Move(Vector3 worldDelta)
        {
            // With a panel, movement builds up in mTargetPos rather than the rounded transform.
            // This way sub-unit deltas are not lost: two 0.4 steps add to 0.8 and round to 1,
            // instead of each rounding to 0.
            if (this.panelRegion != null)
            {
                this.mTargetPos += worldDelta;
                this.gameObject.transform.position = this.mTargetPos;
                Vector3 constrainedPos = this.gameObject.transform.localPosition;                
                constrainedPos.x = Mathf.Round(constrainedPos.x);
                constrainedPos.y = Mathf.Round(constrainedPos.y);
                // A dragged tile sits at local z -10. CancelMovement puts it back at 0 on the next
                // press.
                constrainedPos.z = -10f;
                this.gameObject.transform.localPosition = constrainedPos;
            }
            else
            {
                // Without a panel, the raw world delta is applied with no rounding and no z
                // change.
                this.gameObject.transform.position += worldDelta;
            }
        }

        private void CancelMovement()
        {
            Vector3 currentPos = gameObject.transform.localPosition;
            currentPos.x = Mathf.RoundToInt(currentPos.x);
            currentPos.y = Mathf.RoundToInt(currentPos.y);
            currentPos.z = 0;

            currentPos.z = Mathf.RoundToInt(currentPos.z);
            gameObject.transform.localPosition = currentPos;
            // The world position, not the local one, is stored, because Move adds world-space
            // deltas to mTargetPos.
            this.mTargetPos = this.gameObject.transform.position;
        }

        private void TweenToPosition(Vector3 endPos)
        {
            this.IsTweening = true;
            this.TweenPos.to = endPos;
            // The tween starts from wherever the tile is now, for example a dropped drag position,
            // and ends at endPos.
            this.TweenPos.from = this.transform.localPosition;
            FENVIBEXTools.ResetPlayForward(this.TweenPos);
        }

        public void TweenToRestPosition()
        {
            this.TweenToPosition(this.RestPosition);           
        }
                
        public void DoneTweening()
        {
            this.IsTweening = false;
        }

        public void SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation orientation, bool skipAnim = false)
        {
            Vector3 endRot;
            // The end angle depends on the old Orientation so the tween takes a 90-degree step.
            // Euler angles read back in 0 to 360, so a sprite at -90 reads as 270. Going from 90
            // to 0 therefore tweens 270 to 360, and going from 270 to 0 tweens 90 to 0. Likewise,
            // 180 to 90 tweens 180 to 270.
            switch (orientation)
            {
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0:
                    if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270)
                    {
                        endRot = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        endRot = new Vector3(0, 0, 360);
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90:
                    if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        endRot = new Vector3(0, 0, 270);
                    }
                    else
                    {
                        endRot = new Vector3(0, 0, -90);
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180:
                    endRot = new Vector3(0, 0, 180);                    
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270:
                    endRot = new Vector3(0, 0, 90);                    
                    break;
                default:
                    endRot = new Vector3(0, 0, 0);
                    break;
            }



            // Only the animated path sets IsTweening. With skipAnim the sprite angle is set at
            // once and presses stay allowed.
            if (skipAnim == false)
            {
                this.IsTweening = true;
                TweenRot.from = this.TileSprite.transform.localEulerAngles;
                TweenRot.to = endRot;
                FENVIBEXTools.ResetPlayForward(TweenRot);
            }
            else
            {
                this.TileSprite.transform.localEulerAngles = endRot;
            }

            // This must come after the switch, which compares against the previous Orientation,
            // and before UpdateDirections, which reads the new one.
            this.Orientation = orientation;
            this.UpdateDirections();
        }

        /// <summary>
        /// For each type, rotating by 90 moves every open side one index forward, wrapping 3 to 0.
        /// For example, the L shape goes from {0,1} to {1,2}, {2,3} and {3,0}, and the T shape from
        /// {0,1,2} to {1,2,3}. Any other PieceType leaves ValidConnections unchanged.
        /// </summary>
        private void UpdateDirections()
        {
            switch (this.PieceType)
            {
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Cross_Piece:
                    this.ValidConnections = new List<bool>()
                    {
                        true,
                        true,
                        true,
                        true
                    };                   
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Straight_Piece:
                    //Vertical Straight                    
                    if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0 || 
                        this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            false,
                            true,
                            false
                        };
                     //Horizontal Straight
                    }
                    else
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            false,
                            true,
                            false,
                            true
                        };                       
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.LShape_Piece:
                    if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            true,
                            false,
                            false
                        };                       
                    }
                    else if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            false,
                            true,
                            true,
                            false
                        };
                    }
                    else if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            false,
                            false,
                            true,
                            true
                        };                        
                    }
                    else
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            false,
                            false,
                            true
                        };
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.TShape_Piece:
                    if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            true,
                            true,
                            false
                        };                        
                    }
                    else if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            false,
                            true,
                            true,
                            true
                        };
                    }
                    else if (this.Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            false,
                            true,
                            true
                        };                       
                    }
                    else
                    {
                        this.ValidConnections = new List<bool>()
                        {
                            true,
                            true,
                            false,
                            true
                        };
                    }
                    break;
            }  
        }

    }
}
