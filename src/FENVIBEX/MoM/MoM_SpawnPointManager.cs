using FENVIBEX.Common;
using System.Collections.Generic;
namespace FENVIBEX.MoM;

/// <summary>
/// Picks spawn points for placing things on the map, and only counts a point as usable when its
/// host tile is visible.
/// </summary>
public class MoM_SpawnPointManager : Manager<MoM_SpawnPoint>
{
	public static MoM_SpawnPoint GetRandomSpawnPoint()
	{
		if (!Manager<MoM_SpawnPoint>.InstanceExists)
		{
			return null;
		}
		// A result that is not a List is treated the same as finding nothing.
		if (!(Manager<MoM_SpawnPoint>.FindItems(IsSpawnPointValid) is List<MoM_SpawnPoint> list))
		{
			return null;
		}
		return FENVIBEXTools.GetRandomElement(list);
	}

	/// <summary>
	/// Get a random spawn point on the given tile, if the tile is visible.
	/// </summary>
	/// <param name="tile">The tile to search.</param>
	/// <returns>A random spawn point on the tile, or null if there is none.</returns>
	public static MoM_SpawnPoint GetRandomSpawnPointOnTile(MoM_MapTile tile)
	{
		if (!Manager<MoM_SpawnPoint>.InstanceExists)
		{
			return null;
		}
		if (tile != null && tile.IsVisible)
		{
			// Here a point's tile is found by searching its parents, not through HostTile, and
			// visibility is checked only on the tile passed in.
			if (!(Manager<MoM_SpawnPoint>.FindItems((MoM_SpawnPoint p) => p.GetComponentInParent<MoM_MapTile>() == tile) is List<MoM_SpawnPoint> list) || list.Count <= 0)
			{
				return null;
			}
			return FENVIBEXTools.GetRandomElement(list);
		}
		return null;
	}

	public static MoM_SpawnPoint GetRandomSpawnPointOnTile(List<MoM_MapTile> tiles)
	{
		if (!Manager<MoM_SpawnPoint>.InstanceExists)
		{
			return null;
		}
		if (tiles != null && tiles.Count > 0)
		{
			// Unlike the single-tile version, this does not check whether the tiles are visible.
			if (!(Manager<MoM_SpawnPoint>.FindItems((MoM_SpawnPoint p) => tiles.Contains(p.GetComponentInParent<MoM_MapTile>())) is List<MoM_SpawnPoint> list) || list.Count <= 0)
			{
				return null;
			}
			return FENVIBEXTools.GetRandomElement(list);
		}
		return null;
	}

	/// <summary>
	/// Return whether or not a given SpawnPoint is valid.
	/// </summary>
	/// <param name="point">The spawnPoint whose validity we are testing.</param>
	/// <returns>Whether or not the spawnPoint has a visible host tile.</returns>
	public static bool IsSpawnPointValid(MoM_SpawnPoint point)
	{
		if (point == null)
		{
			return false;
		}
		if (point.HostTile == null)
		{
			return false;
		}
		return point.HostTile.IsVisible;
	}

	/// <summary>
	/// Find a previously specified fallback for the current spawn point.
	/// </summary>
	/// <param name="originalSpawnPoint">The spawn point that is currently invalid.</param>
	/// <returns>A spawn point linked as a fallback for the original point.</returns>
	public static MoM_SpawnPoint FindFallback(MoM_SpawnPoint originalSpawnPoint)
	{
		if (originalSpawnPoint == null)
		{
			return null;
		}
		// A point that is still valid is its own fallback.
		if (IsSpawnPointValid(originalSpawnPoint))
		{
			return originalSpawnPoint;
		}
		if (originalSpawnPoint.FallbackPoint == null)
		{
			DebugBehaviour.LogError("Unable to find a fallback spawn point for " + originalSpawnPoint);
			return null;
		}
		// Walks the chain of fallbacks, moving one pointer two steps and the other one step, so a
		// chain that loops back on itself ends instead of running forever; each point the fast
		// pointer reaches is tested. Example: with A to B and B back to A, both invalid, the
		// pointers meet and the search stops with an error.
		MoM_SpawnPoint slowPoint = originalSpawnPoint;
		MoM_SpawnPoint fastPoint = originalSpawnPoint;
		while (slowPoint != null && fastPoint != null)
		{
			fastPoint = fastPoint.FallbackPoint;
			if (IsSpawnPointValid(fastPoint))
			{
				return fastPoint;
			}
			if (fastPoint == null || fastPoint.FallbackPoint == null || fastPoint == slowPoint)
			{
				break;
			}
			fastPoint = fastPoint.FallbackPoint;
			if (IsSpawnPointValid(fastPoint))
			{
				return fastPoint;
			}
			if (fastPoint == slowPoint)
			{
				break;
			}
			slowPoint = slowPoint.FallbackPoint;
		}
		DebugBehaviour.LogError("Unable to find a fallback spawn point for " + originalSpawnPoint);
		return null;
	}
}
