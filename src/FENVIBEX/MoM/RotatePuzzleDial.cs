/*
 * Drives one dial of the rotate puzzle. Initialize picks a sprite name and size for each symbol
 * slot from SymbolOrder and the skin, then snaps the dial texture to its stored orientation.
 * SetRotation turns the texture to the angle for an orientation, either at once or through
 * TweenRot, and IsTweening stays true from the start of a tween until DoneTweening is called.
 * OnPress reports a press through ClickedPiece, and the listener decides what to rotate. The
 * owning manager writes SymbolOrder, Orientation and Index before it calls Initialize.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class RotatePuzzleDial : MonoBehaviour
    {
        public delegate void ClickedDelegate(RotatePuzzleDial piecePressed);
		public event ClickedDelegate ClickedPiece;

        private bool _isInteractable = false;
        public int Index;
        public UISprite[] Symbols;
        /// <summary>
        /// A value of -1 marks a hidden slot. Initialize indexes this array and Symbols with the
        /// same counter, so it must hold at least as many entries as Symbols.
        /// </summary>
        [HideInInspector]
        public int[] SymbolOrder;
        public Texture AltSkinTexture;
        public UITexture DialTexture;
        public TweenPosition TweenPos;
        public TweenRotation TweenRot;
        /// <summary>
        /// SetRotation compares against this value before it overwrites it, so it must match the
        /// angle the texture shows.
        /// </summary>
        public RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation Orientation;

        private bool _isTweening = false;
        public bool IsTweening 
        { 
            get { return _isTweening; } 
            set{ _isTweening = value; }
        }

        [SerializeField]  private bool isCenterDial = false;

        // data
        private RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin _puzzleSkin;

        public void HighlightPiece(Color color)
        {
            DialTexture.color = color;
        }
        public void ClearHighlight()
        {
            DialTexture.color = Color.white;
        }

		public void Initialize(RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin puzzleSkin)
        {
            _puzzleSkin = puzzleSkin;

            // Passes the dial's own Orientation with no animation, so the texture jumps straight
            // to the stored angle. For Orientation_0 the check in SetRotation compares the value
            // with itself and gives 360, which looks the same as 0.
            SetRotation( Orientation, true );

            string spriteName = "";
            for (int i = 0; i < Symbols.Length; i++)
            {
                // The skin picks the sprite prefix, and only Metal also swaps the dial texture to
                // AltSkinTexture.
                if ( _puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Stone )
                {
                    spriteName = "Rotate_Stone_";
                }
                else if( _puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Metal)
                {
                    spriteName = "Rotate_Metal_";
                    DialTexture.mainTexture = AltSkinTexture;
                }
                
                // On the center dial a -1 slot uses the Center sprite. On other dials -1 falls to
                // the number branch and gives a name such as Rotate_Stone_-1.
                if ( isCenterDial && SymbolOrder[i] == -1 )
                {
                    Symbols[i].spriteName = spriteName + "Center";
                }
                else
                {
                    Symbols[i].spriteName = spriteName + SymbolOrder[i].ToString(); 
                }

                // Hidden slots get the larger 52 by 98 size on every dial, whether or not they use
                // the Center sprite.
                if ( SymbolOrder[i] == -1 )
                {
                    Symbols[i].SetDimensions(52, 98);
                }
                else
                {
                    Symbols[i].SetDimensions(38, 72);
                }
            }
        }

        public RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation GetPieceData()
        {
            return Orientation;
        }

        Vector3 mTargetPos   = Vector3.zero;
        Vector3 mLastPos     = Vector3.zero;
        Bounds  mBounds;
        int     mTouchID     = 0;
        bool    mPressed     = false;

        public UIPanel panelRegion;
        /// <summary>
        /// NGUI's UICamera sends this on press and release. Presses are ignored while the time
        /// scale is above 0 but under 0.01, and while the dial is tweening, so no click is reported
        /// during a rotation.
        /// </summary>
        void OnPress (bool pressed)
        {
            var _timeScale = Time.timeScale;
            if (_timeScale < 0.01f && _timeScale != 0)
            {
                return;
            }
            
            if (enabled && NGUITools.GetActive(gameObject))
            {
                if (pressed)
			    {
                    if ( IsTweening )
                    {
                        return;
                    }
                    ClickedPiece(this);
                    // The ID of the touch that began the press is kept, so only a release from
                    // that same touch clears mPressed.
                    if (!mPressed)
                    {
                        mTouchID = UICamera.currentTouchID;
                        mPressed = true;
                    }
                }
                else if (mPressed && mTouchID == UICamera.currentTouchID)
                {
                    mPressed = false;
                }
            }
        }

        void TweenToPosition (Vector3 endPos)
        {
            IsTweening = true;
            TweenPos.to = endPos;
            TweenPos.from = this.transform.localPosition;
			FENVIBEXTools.ResetPlayForward(TweenPos);
          
        }

        public void DoneTweening()
        {
            IsTweening = false;
        }

        /// <summary>
        /// Each orientation maps to the negative of its angle about z: Orientation_60 is 300 or
        /// -60, Orientation_120 is 240 and Orientation_300 is 60. The current angle is read back
        /// from localEulerAngles in the 0 to 360 range. The two branching cases pick a target 60
        /// degrees from it. From Orientation_60 (read as 300) to Orientation_0 the target is 360,
        /// and from Orientation_300 (read as 60) it is 0. From Orientation_0 (read as 0) to
        /// Orientation_60 the target is -60, and from Orientation_120 (read as 240) it is 300.
        /// </summary>
        public void SetRotation( RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation orientation, bool skipAnim = false)
        {
            Vector3 newRotation;
            switch (orientation)
            {
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_0:
                {
                    if( Orientation == RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_300 )
                    {
                        newRotation = new Vector3( 0, 0, 0);
                    }
                    else
                    {
                        newRotation = new Vector3( 0, 0, 360);
                    }
                   
                    break;
                }
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_60:
                {
                    if( Orientation == RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_120 )
                    {
                        newRotation = new Vector3( 0, 0, 300);
                    }
                    else
                    {
                         newRotation = new Vector3( 0, 0, -60);
                    }
                  
                    break;
                }
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_120:
                {
                    newRotation = new Vector3( 0, 0, 240);
                    break;
                }
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_180:
                {
                    newRotation = new Vector3( 0, 0, 180);
                    break;
                }
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_240:
                {
                    newRotation = new Vector3( 0, 0, 120);
                    break;
                }
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_300:
                {
                    newRotation = new Vector3( 0, 0, 60);
                    break;
                }

                default:
                {
                    newRotation = new Vector3( 0, 0, 0);
                    break;
                }
            }
            
            // An animated turn sets IsTweening here, and only DoneTweening clears it. While it is
            // set, OnPress and the manager's RotatePiece ignore input.
            if( !skipAnim )
            {
                IsTweening = true;
                TweenRot.from = DialTexture.transform.localEulerAngles;
                TweenRot.to = newRotation;
                FENVIBEXTools.ResetPlayForward(TweenRot);
                if ( _puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Stone )
                {
                    AudioController.PlaySound(SoundID.Puzzles_StoneRotate);
                }
                else if (_puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Metal)
                {
                    AudioController.PlaySound(SoundID.Puzzles_MetalRotate);
                }
            }
            else
            {
                DialTexture.transform.localEulerAngles = newRotation;
            }

            // Orientation is updated right away, before any tween ends, so the manager's
            // write-back and win check see the target orientation at once.
            Orientation = orientation;
            
        }
    }

}
