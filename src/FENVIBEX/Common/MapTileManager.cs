/*
 * Answers spatial queries over all registered MapTiles, using the singleton instance and item list
 * kept by the Manager base. It finds the nearest visible tile to a point and counts tiles with or
 * without visibility.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Map tile manager.
	/// </summary>
	public class MapTileManager : Manager<MapTile>	
	{
		public static MapTile GetClosestTile(Vector3 worldPos)
		{
			MapTileManager manager = s_instance as MapTileManager;
			if (manager == null)
			{
				return null;
			}
			
			return manager.ImplGetClosestTile(worldPos);
		}
		
		public static int GetTileCount(bool visibleOnly)
		{
			// Return total tiles, regardless of visibility
			if (visibleOnly == false)
			{
				// The unfiltered count comes from the base class. The visible count is 0 when no
				// manager instance exists.
				return Count;
			}
			
			int total = 0;

			// Count only visible tiles
			MapTileManager manager = s_instance as MapTileManager;
			if (manager != null)
			{
				for (int i = 0; i < manager._allItems.Count; i++)
				{
					if (manager._allItems[i] != null && manager._allItems[i].IsVisible)
					{
						total++;
					}
				}
			}
			
			return total;
		}
		
		#region Private interface
		
		MapTile ImplGetClosestTile(Vector3 worldPos)
		{
			if (_allItems == null)
			{
				return null;
			}
			
			float minDistance = float.MaxValue;
			MapTile closestTile = null;
			float distance = minDistance;
			for (int i = 0; i < _allItems.Count; i++)
			{
				if (_allItems[i] != null && _allItems[i].IsVisible)
				{
					// Squared distance orders tiles the same way distance does, without a square
					// root: tiles 3 and 4 units away give 9 and 16. The strict < keeps the first
					// of equally close tiles, and the result is null when no tile is visible.
					distance = (_allItems[i].transform.position - worldPos).sqrMagnitude;
					if (distance < minDistance)
					{
						minDistance = distance;
						closestTile = _allItems[i];
					}
				}
			}
			
			return closestTile;
		}
		
		#endregion
	}
}
