using System.Collections.Generic;
using UnityEngine;
using FENVIBEX.Common;
using System;
using System.IO;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Handles saving and loading game state
	/// </summary>
	public static class SaveLoadUtility
	{
		// Basic save slot methods
		public const int kEditorSaveIndex = 1;
		/// <summary>
		/// The loops that use kMaxSaveIndex stop below it, so only slot 0 is visited, while
		/// UpgradeAllSaveFiles also visits 1.
		/// </summary>
		public const int kMaxSaveIndex = 1;
		
		[Serializable]
		public class SerializedGameDataModel
		{
			public int Round = 1;
			public int TotalThreat;
			public int UnspentThreat;
			public Scenario GameScenario;
			public ScenarioVariant GameVariant;
			public List<InvestigatorModel> Investigators;
			public bool IsSavedGame;
			public bool IsDebugGame;
			public int ScenarioId;
			public string VariantName;
			public string InvestigatorIds;
			public string ClientVersion;

			public SerializedGameDataModel(GameDataModel data)
			{
				Round = data.Round;
				TotalThreat = data.TotalThreat;
				UnspentThreat = data.UnspentThreat;
				GameScenario = data.GameScenario;
				GameVariant = data.GameVariant;
				Investigators = data.Investigators;
				IsSavedGame = data.IsSavedGame;
				IsDebugGame = data.IsDebugGame;

				ScenarioId = data.ScenarioId;
				VariantName = data.VariantName;
				InvestigatorIds = data.InvestigatorIds;
				ClientVersion = data.ClientVersion;
			}

			public GameDataModel GetGameDataModel()
			{
				var data = new GameDataModel();
				data.Round = Round;
				data.TotalThreat = TotalThreat;
				data.UnspentThreat = UnspentThreat;
				data.GameScenario = GameScenario;
				data.GameVariant = GameVariant;
				data.Investigators = Investigators;
				data.IsSavedGame = IsSavedGame;
				data.IsDebugGame = IsDebugGame;
				data.ScenarioId = ScenarioId;
				data.VariantName = VariantName;
				data.InvestigatorIds = InvestigatorIds;
				data.ClientVersion = ClientVersion;

				return data;
			}
		}

		/// <summary>
		/// Returns the managed save path based on the given slot index
		/// </summary>
		public static string GetFilePath(int index, bool isBackupFile = false)
		{
			// Every slot index and the backup flag resolve to one single save file path.
			return GameSerializer.GetSaveFilePath();
		}

		public static string GetSaveGameDirectory()
		{
			return GameSerializer.GetSaveGameDirectory();
		}

		/// <summary>
		/// Returns the backup save path based on the given slot index
		/// </summary>
		public static string GetBackupFilePath(int index)
		{
			return GetFilePath(index, true);
		}

		/// <summary>
		/// Returns the path of the log file. If isBackupFile is true, returns the path of the backup version
		/// </summary>
		public static string GetLogFilePath(int index, bool isBackupFile = false)
		{
			// The index and backup flag are ignored, so the backup log path is the same as the
			// main log path.
			return MasterMessageCache.GetLogFilePath();
		}

		/// <summary>
		/// Returns the path of the log file backup
		/// </summary>
		public static string GetBackupLogFilePath(int index)
		{
			return GetLogFilePath(index, true);
		}

		public static string GetGameDataFilePath()
		{
			return GameData.GameDataPath;
		}

		public static string GetSlotIndexDir (int index)
		{
			// This path still includes the index, unlike the save and log paths, which are shared
			// across slots.
			return string.Format ("{0}/SavedGames/{1}", Application.dataPath, index);
		}

		/// <summary>
		/// Returns true if save file exists
		/// </summary>
		public static bool SaveExists(int index, bool isBackupFile = false)
		{
			return IOUtility.FileExists(GetFilePath(index, isBackupFile));
		}

		/// <summary>
		/// Returns true if log file exists
		/// </summary>
		public static bool LogExists(int index, bool isBackupFile = false)
		{
			return IOUtility.FileExists(GetLogFilePath(index, isBackupFile));
		}

		/// <summary>
		/// Returns true if game data file exists
		/// </summary>
		public static bool DataExists()
		{
			return IOUtility.FileExists(GetGameDataFilePath());
		}

		/// <summary>
		/// Returns true if any save slots have data in them
		/// </summary>
		public static bool AnySaveExists()
		{
			// This checks indexes 0 to 4 regardless of kMaxSaveIndex; since every index has the
			// same path, this is the same as checking one file.
			for (int i = 0; i < 5; ++i)
			{
				if (SaveExists(i))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first slot index without a save, otherwise -1
		/// </summary>
		public static int GetFirstFreeSlotIndex()
		{
            for (int i = 0; i < kMaxSaveIndex; ++i)
			{
				if (!SaveExists(i))
				{
					return i;
				}
			}

			return -1;
		}
		
		#region Delete Stuff

		/// <summary>
		/// Deletes all save data across all save slots.
		/// </summary>
		public static void DeleteAll()
		{
			for (int i = 0; i < kMaxSaveIndex; ++i)
			{
				DeleteSlot(i);
			}
		}
		
        public static void DeleteSlot(int index)
		{
			string savePath = GetFilePath(index);
			// The game data file is shared rather than stored per slot, yet it is deleted along
			// with any slot.
			string gameDataPath = GameData.GameDataPath;
			IOUtility.DeleteFile(savePath);
			IOUtility.DeleteFile(gameDataPath);
			DeleteLogs(index);
		}

		/// <summary>
		/// Deletes the log and log backup data of the given save slot.
		/// </summary>
		public static void DeleteLogs(int index)
		{
			string logPath = GetLogFilePath(index);
			string logBackupPath = GetBackupLogFilePath(index);
			IOUtility.DeleteFile(logPath);
			IOUtility.DeleteFile(logBackupPath);
		}
		#endregion

		// Generic utility functions
		#region Utils

		/// <summary>
		/// Returns the slot infos mapped by their slot indices
		/// </summary>
		public static Dictionary<int, SerializedSaveDataInfo> GetAllSlotInfos()
		{
			var infoDict = new Dictionary<int, SerializedSaveDataInfo>();

			for (int i = 0; i < kMaxSaveIndex; ++i)
			{
				if (SaveExists(i))
				{
					// The info is read from the default path, not the path for slot i.
					var info = GetSaveDataInfo();

					if (info != null)
					{
						infoDict.Add(i, info);
					}
					// else slot data was invalid
				}
				// else no save exists
			}

			return infoDict;
		}

		/// <summary>
		/// Returns the checksums of all files in the given slot
		/// </summary>
		public static List<string> GetAllFileChecksumsInSlot(int slotIndex)
		{
            List<string> checksumList = new List<string>();
            // Returns an empty list when no save exists, even if log or game data files remain.
            if (SaveExists(slotIndex))
            {
                checksumList.Add(CloudSaveTools.GetFileChecksum(GetFilePath(slotIndex)));

                if (LogExists(slotIndex))
                {
                    checksumList.Add(CloudSaveTools.GetFileChecksum(GetLogFilePath(slotIndex)));
                }

                string gameDataPath = GameData.GameDataPath;
                // Checks the file with File.Exists directly, whereas GetLocalFilesData goes
                // through DataExists.
                if (File.Exists(gameDataPath))
                {
                    checksumList.Add(CloudSaveTools.GetFileChecksum(gameDataPath));
                }
            }
            return checksumList;
		}

        public static List<LocalFileData> GetLocalFilesData(int slotIndex)
        {
            List<LocalFileData> localFileDataList = new List<LocalFileData>();
            if (SaveExists(slotIndex))
            {

				// FileName is a fixed label, separate from the actual path stored in FilePath.
				localFileDataList.Add (new LocalFileData("MoM_SaveGame", GetFilePath (slotIndex), CloudSaveTools.GetFileChecksum (GetFilePath (slotIndex))));

                if (LogExists(slotIndex))
                {
					localFileDataList.Add(new LocalFileData("Log", GetLogFilePath(slotIndex), CloudSaveTools.GetFileChecksum(GetLogFilePath(slotIndex))));
                }

                if (DataExists())
                {
					localFileDataList.Add(new LocalFileData ("GameData.dat", GameData.GameDataPath, CloudSaveTools.GetFileChecksum(GameData.GameDataPath)));
                }
            }
            return localFileDataList;
        }

        public class LocalFileData
        {
            public string FileName;
            public string FilePath;
            public string Checksum;

            public LocalFileData(string fn, string fp, string cs)
            {
                FileName = fn;
                FilePath = fp;
                Checksum = cs;
            }
        }

		public static void UpgradeAllSaveFiles()
		{
			// Uses <=, so the loop runs through kMaxSaveIndex inclusive.
			for (int i = 0; i <= kMaxSaveIndex; ++i)
			{
				if (SaveExists(i))
				{
                    string tempGuid = "0000000000000000000000000000001";
                    // If we don't have the value yet, write a new one out
					var slotGUID = GetSaveSlotGUID(i);
					// Writes a GUID only when there is none, so running this again does not
					// replace a GUID already in place.
					if( slotGUID == null )
					{
						GameSerializer.InjectGUID(tempGuid);
					}
				}
			}
		}

		#endregion
		
		// Save slot info reading
		#region Slot Info related

		/// <summary>
		/// Returns the info of a save slot, if it exists. Backup files are not read
		/// </summary>
		public static SerializedSaveDataInfo GetSaveDataInfo (string filepath = "")
		{
			var baseGameInfo = new SerializedSaveDataInfo();
			baseGameInfo.SlotGUID = GameSerializer.GetSaveGUID( filepath );
            baseGameInfo.Timestamp = GameSerializer.GetSaveSlotTimestamp( filepath );
            baseGameInfo.ScenarioName = GameSerializer.GetSaveScenarioName( filepath );

			return baseGameInfo;
		}

		[Serializable]
		public class SerializedSaveDataInfo
		{
			public string SlotGUID;
			public long Timestamp;
			public string ScenarioName;
		}

		/// <summary>
		/// Returns the SlotGUID of a save slot, if it exists. Backup files are not read
		/// </summary>
		public static string GetSaveSlotGUID(int slotIndex, bool isBackupFile = false)
		{
			return GameSerializer.GetSaveGUID("");
        }

        /// <summary>
        /// Returns the timestamp of a save file at the given index, otherwise returns 0
        /// </summary>
        public static long GetSaveSlotTimestamp(int slotIndex, bool isBackupFile = false)
        {
            var saveDataInfo = IOUtility.ReadJsonFromFile<SerializedSaveDataInfo>(GetFilePath(slotIndex, isBackupFile));

            if (saveDataInfo == null)
            {
                return 0;
            }

            return saveDataInfo.Timestamp;
        }

		#endregion
	}
}
