/*
 * TileActionBase resolves and caches the MoM_MapTile on the Tile game object, runs PerformAction
 * when it is found and finishes on every path. RevealTile calls Reveal(true, true) on that tile.
 * When FocusCamera is on, it also moves the camera to the centre of the tile's bounds.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [HutongGames.PlayMaker.Tooltip("This action reveals a tile")]
    public class RevealTile : TileActionBase
    {
        /// <summary>
        /// True by default at declaration; there is no Reset override that restores it.
        /// </summary>
        public FsmBool FocusCamera = true;

        protected override void PerformAction()
        {
            if(_tile != null)
            {
                _tile.Reveal(true, true);

                if(FocusCamera != null && FocusCamera.Value == true)
                    FENVIBEX.Common.CameraController.MoveCameraTo ( _tile.TileBounds.center );
            }
        }
    }

    public abstract class TileActionBase : FsmStateAction
    {
        [RequiredField()]
        [CheckForComponent(typeof(MoM_MapTile))]
        public FsmGameObject Tile;

        protected MoM_MapTile _tile;

        protected abstract void PerformAction();

        public override void OnEnter()
        {
            // A missing tile logs a warning and finishes at once, so PerformAction never sees a
            // null tile.
            if(Tile == null || Tile.Value == null)
            {
                Debug.LogWarning("Node is null!");
                Finish();
                return;
            }

            // The tile is looked up again whenever the Tile variable points at a different object.
            // There is no Reset override here, so the cache is otherwise kept across entries.
            if(_tile == null || _tile.gameObject != Tile.Value)
            {
                _tile = Tile.Value.GetComponent<MoM_MapTile>();
            }

            if(_tile != null)
            {
                PerformAction();
            }

            Finish();
        }
    }
}
