/*
 * Saves and restores a map tile's visibility and whether it belongs to the current round. Start
 * builds a record named by the tile's full object path and registers it with the game serializer;
 * it does neither when the object has no tile component. Load copies the saved flags after the
 * base class runs and re-adds a tile that is visible at that point to the tile manager. Save asks
 * the manager whether the tile is in the current round.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_TileSerializer : Common.TileSerializer
    {
        private void Start()
        {
            _fullNamePath = gameObject.GetFullName();
            _tile = GetComponent<MoM_MapTile>();
            
            if (_tile == null)
            {
                return;
            }
            
            _serializedTile = new MoM_SavedTile();
            _serializedTile.Name = _fullNamePath;
            _serializedTile.Visible = _tile.IsVisible;

            Common.GameSerializer.RegisterTile(this);
        }

        public override void Load(Common.SavedTile serializedTile)
        {
            if(_serializedTile == null)
            {
                _serializedTile = new MoM_SavedTile();
            }

            // Visibility is checked later on the live tile after the base load, not from the saved
            // flag.
            base.Load(serializedTile);

            var savedTile = _serializedTile as MoM_SavedTile;
            if(savedTile == null)
            {
                PrintLoadError(string.Format("Unable to cast our SavedTile to {0}", typeof(MoM_SavedTile)));
                return;
            }

            var tile = serializedTile as MoM_SavedTile;
            if(tile == null)
            {
                PrintLoadError(string.Format("Unable to cast their SavedTile to {0}", typeof(MoM_SavedTile)));
                return;
            }

            savedTile.Visible = tile.Visible;
            savedTile.Current = tile.Current;

            var mapTile = _tile as MoM_MapTile;
            if (mapTile == null)
            {
                PrintLoadError(string.Format("Unable to cast Tile to {0}", typeof(MoM_MapTile)));
                return;
            }
            
            if (mapTile.IsVisible)
            {
                // A visible tile always enters the all-game set; it joins the current round list
                // only when Current was saved as true.
                MoM_MapTileManager.AddTile(mapTile, savedTile.Current);
            }
        }

        public override Common.SavedTile Save()
        {
            var savedTile = _serializedTile as MoM_SavedTile;
            if(savedTile == null)
            {
                PrintSaveError("Unable to cast SavedTile to MoM_SavedTile");
            }
            else
            {
                var mapTile = _tile as MoM_MapTile;
                if(mapTile == null)
                {
                    PrintSaveError("Unable to cast MapTile to MoM_MapTile");
                }
                else
                {
                    savedTile.Current = MoM_MapTileManager.HasTileBeenRevealed(mapTile, true);
                }
            }

            return base.Save();
        }
    }
}
