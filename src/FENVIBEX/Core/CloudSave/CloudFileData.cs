/*
 * Serializable record of one cloud-stored file, holding its name, a checksum string and the time
 * it was last saved, each set by the constructor exactly as passed in.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

namespace FENVIBEX.Core.CloudSave
{
    [Serializable]
    public class CloudFileData {

        public string FileName;
        public string CheckSum;
        public DateTime LastTimeSaved;

        public CloudFileData(string fileName, string checksum, DateTime lastTimeSaved) {
            this.FileName = fileName;
            this.CheckSum = checksum;
            this.LastTimeSaved = lastTimeSaved;
        }
    }
}
