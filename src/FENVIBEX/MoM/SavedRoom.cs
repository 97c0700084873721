/*
 * Serializable record of one flared room's Id and round membership.
 */
using System;
namespace FENVIBEX.MoM;

[Serializable]
public class SavedRoom
{
	[Obsolete("Use Id instead")]
	public string RoomName;

	public bool Current;

	public int Id;
}
