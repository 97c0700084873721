/*
 * Keeps the singleton's record of flared rooms behind static accessors. These read Manager's
 * s_instance and return null, zero or false when it is missing. Two collections are kept: a set of
 * every room flared so far and a list of this round's rooms. CurrentRoom is the last room added as
 * current. AddRoom writes to both collections, ClearRoom and ClearRooms trim the round list and
 * optionally the set, and Save and Load turn the set into SavedRoom records that carry each room's
 * round membership, and back again.
 */
using FENVIBEX.Common;
using System.Collections.Generic;
using UnityEngine;
namespace FENVIBEX.MoM;

public class MoM_RoomManager : Manager<RoomModel>
{
	public RoomModel CurrentRoom;

	/// <summary>
	/// Every room flared so far. A room added twice is stored once.
	/// </summary>
	private HashSet<RoomModel> _setAllFlaredRooms;

	/// <summary>
	/// This round's rooms, kept unique by AddUniqueItem. Every AddRoom also adds to the set, and
	/// removal from the set also removes from here, so this stays a subset of the set.
	/// </summary>
	private List<RoomModel> _currentRooms;

	/// <summary>
	/// Counts only this round's rooms when the flag is set, otherwise every flared room.
	/// </summary>
	public static int GetRoomCount(bool thisRoundOnly)
	{
		// Returns zero when there is no instance or it has not been initialized.
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null || mom_RoomManager._setAllFlaredRooms == null)
		{
			return 0;
		}
		if (thisRoundOnly)
		{
			return (mom_RoomManager._currentRooms == null) ? 0 : mom_RoomManager._currentRooms.Count;
		}
		return mom_RoomManager._setAllFlaredRooms.Count;
	}

	public static void AddRoom(RoomModel room, bool isCurrentRoom)
	{
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null)
		{
			return;
		}
		// Every room goes in the set. Only current ones also join the round list and replace
		// CurrentRoom.
		mom_RoomManager._setAllFlaredRooms.Add(room);
		if (isCurrentRoom)
		{
			mom_RoomManager.CurrentRoom = room;
			FENVIBEXTools.AddUniqueItem(mom_RoomManager._currentRooms, room);
		}
	}

	public static RoomModel GetRandomCurrentRoom(bool thisRoundOnly)
	{
		if (!Manager<RoomModel>.InstanceExists)
		{
			return null;
		}
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (!thisRoundOnly)
		{
			return FENVIBEXTools.GetRandomElement(mom_RoomManager._setAllFlaredRooms);
		}
		return FENVIBEXTools.GetRandomElement(mom_RoomManager._currentRooms);
	}

	public static List<RoomModel> GetAllRoomsCopy(bool thisRoundOnly)
	{
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null)
		{
			return null;
		}
		if (thisRoundOnly)
		{
			// Returns copies, so callers can change the list without touching the manager's
			// collections.
			return new List<RoomModel>(mom_RoomManager._currentRooms);
		}
		return new List<RoomModel>(mom_RoomManager._setAllFlaredRooms);
	}

	public static RoomModel GetCurrentRoom()
	{
		if (!Manager<RoomModel>.InstanceExists)
		{
			return null;
		}
		return (Manager<RoomModel>.s_instance as MoM_RoomManager).CurrentRoom;
	}

	/// <summary>
	/// Find whether or not a given room is in the list of flared rooms.
	/// </summary>
	/// <param name="room">The room you are testing.</param>
	/// <param name="thisRoundOnly">Only current.</param>
	/// <returns>Whether or not the given room is in the list of flared rooms.</returns>
	public static bool CheckCurrentRoom(RoomModel room, bool thisRoundOnly)
	{
		if (room == null)
		{
			return false;
		}
		if (!Manager<RoomModel>.InstanceExists)
		{
			return false;
		}
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (!thisRoundOnly)
		{
			return mom_RoomManager._setAllFlaredRooms.Contains(room);
		}
		return mom_RoomManager._currentRooms.Contains(room);
	}

	/// <summary>
	/// Find whether or not a given room name is part of a room in the list of flared rooms.
	/// </summary>
	/// <param name="roomName">The room name you are testing.</param>
	/// <param name="thisRoundOnly">Only current.</param>
	/// <returns>Whether or not the given room name is part of a room in the list of flared rooms.</returns>
	public static bool CheckCurrentRoom(string roomName, bool thisRoundOnly)
	{
		if (string.IsNullOrEmpty(roomName))
		{
			return false;
		}
		if (!(Manager<RoomModel>.s_instance as MoM_RoomManager))
		{
			return false;
		}
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		// The name is upper-cased and matched as a substring of Name.Key. So "hall" becomes "HALL"
		// and matches any key that contains "HALL"; a key holding the lower-case form does not
		// match.
		roomName = roomName.ToUpper();
		if (thisRoundOnly)
		{
			if (mom_RoomManager._currentRooms == null)
			{
				return false;
			}
			for (int i = 0; i < mom_RoomManager._currentRooms.Count; i++)
			{
				if (mom_RoomManager._currentRooms[i] != null && mom_RoomManager._currentRooms[i].Name != null && mom_RoomManager._currentRooms[i].Name.Key != null && mom_RoomManager._currentRooms[i].Name.Key.Contains(roomName))
				{
					return true;
				}
			}
		}
		else
		{
			if (mom_RoomManager._setAllFlaredRooms == null)
			{
				return false;
			}
			foreach (RoomModel item in mom_RoomManager._setAllFlaredRooms)
			{
				if (item != null && item.Name != null && item.Name.Key != null && item.Name.Key.Contains(roomName))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static void ClearRoom(RoomModel room, bool currentOnly)
	{
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null)
		{
			return;
		}
		// The round list is always trimmed, but the set only when currentOnly is false. This lets
		// a room leave the round but stay flared.
		mom_RoomManager._currentRooms.Remove(room);
		if (!currentOnly)
		{
			mom_RoomManager._setAllFlaredRooms.Remove(room);
		}
	}

	public static void ClearRooms(bool currentOnly)
	{
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null)
		{
			return;
		}
		mom_RoomManager._currentRooms.Clear();
		if (!currentOnly)
		{
			mom_RoomManager._setAllFlaredRooms.Clear();
		}
	}

	public static SavedRoom[] Save(out SavedRoom currentRoom)
	{
		currentRoom = null;
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager == null)
		{
			return null;
		}
		return mom_RoomManager.ImplSave(out currentRoom);
	}

	public static void Load(SavedRoom[] savedRoomData, SavedRoom currentRoom)
	{
		MoM_RoomManager mom_RoomManager = Manager<RoomModel>.s_instance as MoM_RoomManager;
		if (mom_RoomManager != null)
		{
			mom_RoomManager.ImplLoad(savedRoomData, currentRoom);
		}
	}

	protected override void Initialize()
	{
		_setAllFlaredRooms = new HashSet<RoomModel>();
		// Capacity 64 only presizes the list and is not a limit.
		_currentRooms = new List<RoomModel>(64);
		base.Initialize();
	}

	protected override void Shutdown()
	{
		if (_setAllFlaredRooms != null)
		{
			_setAllFlaredRooms.Clear();
		}
		base.Shutdown();
	}

	private SavedRoom[] ImplSave(out SavedRoom currentRoom)
	{
		// The current room is saved on its own, with Current set true, apart from the array.
		currentRoom = ((CurrentRoom == null) ? null : new SavedRoom
		{
			Id = CurrentRoom.Id,
			Current = true
		});
		if (_setAllFlaredRooms != null && _currentRooms != null)
		{
			int index = 0;
			// One record per flared room, in the set's enumeration order. Current records whether
			// the room is also in this round's list.
			SavedRoom[] savedRooms = new SavedRoom[_setAllFlaredRooms.Count];
			foreach (RoomModel room in _setAllFlaredRooms)
			{
				savedRooms[index] = new SavedRoom
				{
					Id = room.Id,
					Current = _currentRooms.Contains(room)
				};
				index++;
			}
			return savedRooms;
		}
		return null;
	}

	private void ImplLoad(SavedRoom[] savedRoomData, SavedRoom currentRoom)
	{
		if (savedRoomData != null)
		{
			RoomModel roomModel = null;
			for (int i = 0; i < savedRoomData.Length; i++)
			{
				if (savedRoomData[i] == null)
				{
					continue;
				}
				// A positive Id looks the room up by Id. Otherwise the record uses the obsolete
				// RoomName field.
				if (savedRoomData[i].Id > 0)
				{
					roomModel = MoMDBManager.DB.GetRoomById(savedRoomData[i].Id);
				}
				else
				{
					roomModel = MoMDBManager.DB.GetRoomByName(savedRoomData[i].RoomName);
				}
				if (roomModel != null)
				{
					// AddRoom also sets CurrentRoom for rooms flagged Current, but the block below
					// overwrites it.
					AddRoom(roomModel, savedRoomData[i].Current);
				}
			}
		}
		// The current room follows the same Id-or-name rule. A null currentRoom leaves CurrentRoom
		// null.
		if (currentRoom != null && currentRoom.Id > 0)
		{
			CurrentRoom = ((currentRoom != null) ? MoMDBManager.DB.GetRoomById(currentRoom.Id) : null);
		}
		else
		{
			CurrentRoom = ((currentRoom != null) ? MoMDBManager.DB.GetRoomByName(currentRoom.RoomName) : null);
		}
	}
}
