/*
 * Holds one cloud save slot: its GUID, the files stored under it with checksum and save time,
 * whether it matches local data, and which local slot index it is bound to (-1 until set).
 */
using System;
using System.Collections.Generic;

namespace FENVIBEX.Core.CloudSave
{
    [Serializable]
    public class CloudSlotData
    {
        public string SlotGUID;
        public List<CloudFileData> FilesData;
        public bool IsSynced;
        public int LocalSlotIndex;

        public CloudSlotData(string slotGUID)
        {
            SlotGUID = slotGUID;
            FilesData = new List<CloudFileData>();
            IsSynced = false;
            LocalSlotIndex = -1;
        }

        /// <summary>
        /// Adding any file marks the slot unsynced; file names are not checked for duplicates.
        /// </summary>
        public void AddFileData(string fileName, string checksum, DateTime lastTimeSaved)
        {
            FilesData.Add(new CloudFileData(fileName, checksum, lastTimeSaved));
            IsSynced = false;
        }

        public void RemoveFileData(string fileName)
        {
            CloudFileData foundFile = FilesData.Find(f => f.FileName == fileName);
            if (foundFile != null)
            {
                FilesData.Remove(foundFile);
            }
        }

        public List<string> GetChecksums()
        {
            List<string> checksums = new List<string>();
            foreach (CloudFileData cloudFileData in FilesData)
            {
                checksums.Add(cloudFileData.CheckSum);
            }
            return checksums;
        }

        /// <summary>
        /// Starts from the default DateTime and keeps only strictly newer times, so ties keep the
        /// earlier entry and an empty list returns null.
        /// </summary>
        public string GetMostRecentFileName()
        {
            DateTime recentTime = new DateTime();
            string fileName = null;
            foreach (CloudFileData cloudFileData in FilesData)
            {
                if (cloudFileData.LastTimeSaved > recentTime)
                {
                    recentTime = cloudFileData.LastTimeSaved;
                    fileName = cloudFileData.FileName;
                }
            }

            return fileName;
        }
    }
}
