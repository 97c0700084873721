/*
 * Tracks, through one shared instance, which tiles are revealed this round and which have been
 * revealed at all, and recomputes the map bounds from visible tiles. Almost every static entry
 * point casts the shared instance and returns a default of 0, null, false or nothing when it is
 * missing or of another type. Tiles enter both collections through AddTile, and ClearTiles empties
 * the round list and, optionally, the all-game set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MapTileManager : Common.MapTileManager
	{
		/// <summary>
		/// Tiles revealed in the current round; because this is a list, AddTile checks Contains to
		/// keep each tile once.
		/// </summary>
		private List<MoM_MapTile> CurrentTiles = new List<MoM_MapTile>();
		/// <summary>
		/// Every tile revealed so far in the game; the set absorbs repeated adds.
		/// </summary>
		private HashSet<MoM_MapTile> RevealedTiles = new HashSet<MoM_MapTile>();

		public static int GetRevealedTileCount()
		{
			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return 0;
			}

			return manager.RevealedTiles.Count;
		}

		public static void AddTile(MoM_MapTile tile, bool isCurrent)
		{
			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return;
			}
			if(isCurrent)
			{
				if (!manager.CurrentTiles.Contains(tile))
				{
					manager.CurrentTiles.Add(tile);
				}
			}

			manager.RevealedTiles.Add(tile);
		}

		public static List<MoM_MapTile> GetCurrentTilesCopy()
		{
			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return null;
			}

			// Returns a new list, so callers can change it without altering the manager's round
			// list.
			return new List<MoM_MapTile>(manager.CurrentTiles);
		}

		public static MoM_MapTile GetRandomCurrentTile()
		{
			if(!InstanceExists)
			{
				return null;
			}
			return ((MoM_MapTileManager)s_instance).CurrentTiles.GetRandomElement();
		}

		public static void ClearTiles(bool onlyCurrentTiles)
		{
			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return;
			}

			manager.CurrentTiles.Clear();
			if(!onlyCurrentTiles)
			{
				manager.RevealedTiles.Clear();
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			var tiles = GetComponentsInChildren<MoM_MapTile>(true);
			if(tiles != null)
			{
				for(var i = 0; i < tiles.Length; ++i)
				{
					AddItem(tiles[i]);
				}
			}
		}

		public static void UpdateTileBounds()
		{
			if(s_instance != null)
			{
				var mapTileManager = s_instance as MoM_MapTileManager;
				if(mapTileManager != null)
				{
					mapTileManager.ImplUpdateTileBounds();
				}
			}
		}

		public static bool HasTileBeenRevealed(MoM_MapTile tile, bool thisRoundOnly)
		{
			if(tile == null)
			{
				return false;
			}

			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return false;
			}

			if(!thisRoundOnly)
			{
				return manager.RevealedTiles.Contains(tile);
			}
			else
			{
				return manager.CurrentTiles.Contains(tile);
			}
		}

		public static bool HasTileBeenRevealed(TileModel model, bool thisRoundOnly)
		{
			if(model == null)
			{
				return false;
			}

			var manager = s_instance as MoM_MapTileManager;
			if(manager == null)
			{
				return false;
			}

			if(!thisRoundOnly)
			{
				// Matches by model reference, so any tile sharing the model counts, even if that
				// exact tile object was never added.
				return manager.RevealedTiles.Any(tile => tile.Model == model);
			}
			else
			{
				return manager.CurrentTiles.Any(tile => tile.Model == model);
			}
		}

		private void ImplUpdateTileBounds()
		{
			var visibleTiles = Common.Manager<Common.MapTile>.FindItems(tile => tile != null && tile.IsVisible);
			if (visibleTiles != null)
			{
				// Starting from inverted extremes lets the first tile set both min and max; for
				// example, visible tiles spanning x 0 to 4 and x 2 to 10 give min_x 0 and max_x
				// 10.
				var min_x = float.MaxValue;
				var max_x = float.MinValue;
				var min_y = float.MaxValue;
				var max_y = float.MinValue;
				foreach (var tile in visibleTiles)
				{
					min_x = Mathf.Min(min_x, tile.TileBounds.min.x);
					min_y = Mathf.Min(min_y, tile.TileBounds.min.y);
					max_x = Mathf.Max(max_x, tile.TileBounds.max.x);
					max_y = Mathf.Max(max_y, tile.TileBounds.max.y);
				}

				Common.MapBounds.UpdateBounds(min_x, min_y, max_x, max_y);
			}
		}
	}
}
