/*
 * Each spawn point adds itself to the shared Manager list on Start and records the MoM_MapTile on
 * its parent; HostTile is null before then.
 */
using UnityEngine;

using FENVIBEX.Common;
using FENVIBEX.MoM;

/// <summary>
/// Script placed on spawn points 
/// </summary>
public class MoM_SpawnPoint : MonoBehaviour
{
	public MoM_SpawnPoint FallbackPoint;

	public MoM_MapTile HostTile => _hostTile;

	private void Start()
	{
		Manager<MoM_SpawnPoint>.AddItem(this);
		_hostTile = transform.parent.GetComponent<MoM_MapTile>();
	}

	MoM_MapTile _hostTile;
}
