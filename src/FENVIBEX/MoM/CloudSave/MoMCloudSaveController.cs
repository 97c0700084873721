/*
 * Game-specific cloud-save controller that syncs local save slots with per-slot folders on S3,
 * keyed by slot GUID. For each cloud slot, the comparison looks for the local slot with the same
 * GUID and compares the checksums of their files. On a match the slot is marked synced. Otherwise
 * the cloud save header is downloaded: an unreadable header queues the cloud slot for deletion,
 * while a readable one opens a conflict dialog where the user keeps the local copy (the cloud
 * folder is deleted and local files are uploaded) or takes the cloud copy (the local slot is
 * deleted and the cloud slot downloaded). A cloud slot with no local GUID match is downloaded into
 * the first free local index. The coroutines pass results to each other through the _cloudSaveInfo
 * and download/change flag fields, which CoroutineGetSaveFileOnCloud resets on every call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TorsaNix.UserInterface.SSO;
using FENVIBEX.Common;
using System.Collections;
using System.Collections.Generic;

using FENVIBEX.Core.CloudSave;
using FENVIBEX.JIME.CloudSave;
using UnityEngine;


namespace FENVIBEX.MoM.CloudSave {
    public class MoMCloudSaveController : FENVIBEX.Core.CloudSave.CloudSaveController {
        public const string LOG_FILE_EXT = ".txt";
        public const string DAT_fILE_EXT = ".dat";
        public const int INVALID_SLOT_INDEX = -1; // For slot index that are not valid
        /// <summary>
        /// Assigned in Initialize; until then Instance returns null and IsInitialized is false.
        /// </summary>
        private static MoMCloudSaveController s_instance = null;
        public static MoMCloudSaveController Instance { get { return s_instance; } }
        /// <summary>
        /// Header read from the last downloaded cloud save. It is null when the download did not
        /// happen or yielded no info, and the comparison treats that as an invalid cloud slot.
        /// </summary>
        private SaveLoadUtility.SerializedSaveDataInfo _cloudSaveInfo = null;
        /// <summary>
        /// Cloud slots whose save could not be read. Their folders are deleted and they are removed
        /// from _cloudSlotsData only after the comparison loop, because that loop is iterating
        /// _cloudSlotsData.
        /// </summary>
        private List<CloudSlotData> _markedForDeletion = new List<CloudSlotData>();
        /// <summary>
        /// Set by CoroutineGetSaveFileOnCloud when it removed files from a cloud slot, so the
        /// comparison ends and the slot is queued for deletion.
        /// </summary>
        private bool _cloudSlotDataChanged = false;
        // Set when the comparison download itself did not complete successfully.
        private bool _cloudSaveDownloadFailed = false;
        // Set by the download's callback, which runs only when the file was downloaded.
        private bool _cloudSaveDownloaded = false;

        // No local saves when clearing out cloud saves
        private bool _isSaveCleared = false;

        #region CloudSaveController override methods
        
        public override bool HasLocalData { get { return SaveLoadUtility.AnySaveExists(); } }

        protected override bool WaitingForUserInput
        {
            // While this is true the base controller sees the sync as waiting on the user, which
            // covers the time CoroutineCompareCloudAndLocal spends polling the conflict dialog.
            get
            {
                // Currently only the "Save Slot Conflict" requires user input.
                return MainMenuSyncingController.Instance.SaveSlotConflictDialog.IsVisible;
            }
        }
        
        protected override void Initialize() {
            // Clears any comparison header left over, then registers this object as the singleton.
            base.Initialize();
            _cloudSaveInfo = null;
            s_instance = this;
        }

        protected override int FirstSlotIndex { 
            get {
                return 0;
            }
        } 
        
        public bool IsSaveCleared {
            set { _isSaveCleared = value; }
            get { return _isSaveCleared; }
        }

        public static bool IsInitialized { get { return s_instance != null; } }

        public void Update() {
            // Polled every frame: once the inherited IsSynced is true while the syncing panel is
            // still marked as syncing, the panel is hidden.
            if (MainMenuSyncingController.IsInitialized && MainMenuSyncingController.Instance.IsSyncing && IsSynced) {
                HideSyncingUI();
            }
        }

        public override void ClearLocalSyncedSlots() {
            // Clears only when online and logged in; the flag records that the local saves were
            // wiped.
            if (HasInternetAndLoggedToGalterixConnect) {
                _isSaveCleared = true;
                GameData.ClearSavedGameData();
            }
        }
        
        protected override string SlotIndexDirectory(int slotIndex) {
            // Every slot index maps to the same save directory, so the index is ignored.
            return SaveLoadUtility.GetSaveGameDirectory();
        }

        public override void DisplaySyncingUI() {
            if (MainMenuSyncingController.IsInitialized) {
                // IsSyncing is set here and cleared by HideSyncingUI, and Update uses it to decide
                // when to hide the panel.
                MainMenuSyncingController.Instance.IsSyncing = true;
                MainMenuSyncingController.Instance.PanelGalterixConnectSyncing.gameObject.SetActive(true);
                FENVIBEXTools.ResetPlayForward(MainMenuSyncingController.Instance.SyncingTween);
            }
        }

        public override void HideSyncingUI() {
            if (MainMenuSyncingController.IsInitialized) {
                MainMenuSyncingController.Instance.IsSyncing = false;
                // Only plays the tween in reverse; unlike DisplaySyncingUI, it does not toggle the
                // panel's GameObject.
                FENVIBEXTools.ResetPlayReverse(MainMenuSyncingController.Instance.SyncingTween);
            }
        }
        
        protected override void DisplaySyncFailedUI() {
            // Hides the syncing panel, shows the failure panel, and starts a coroutine that hides
            // it after the default 5 seconds.
            HideSyncingUI();
            if (MainMenuSyncingController.IsInitialized) {
                MainMenuSyncingController.Instance.PanelGalterixConnectSyncFailed.gameObject.SetActive(true);
                FENVIBEXTools.ResetPlayForward(MainMenuSyncingController.Instance.SyncingFailedTween);
                StartCoroutine(CoroutineHideSyncFailed());
            }
        }

        protected override List<string> GetAllSlotFilePaths(int slotIndex) {
            throw new NotImplementedException(GetType() + " GetAllSlotFilePaths not needed, therefore not implemented. See SaveLoadUtility.GetLocalFilesData instead.");
        }

        protected override void UploadAllLocalFiles() {
            // Only slot index 0 is checked, so at most one slot is uploaded here.
            for (int index = 0; index < 1; index++) {
                if (SaveLoadUtility.SaveExists(index)) {
                    UploadSlotData(index);
                }
            }
        }

        protected override IEnumerator CoroutineCompareCloudAndLocal()
        {
            // Maps each local slot index to its save info. An entry is removed once a cloud slot
            // pairs with it, so no local slot is claimed twice.
            Dictionary<int, SaveLoadUtility.SerializedSaveDataInfo> localSlotInfos = SaveLoadUtility.GetAllSlotInfos();
                    
            // Add delete globally deleted slots before going any further
            if (_deletedGUIDsFileExists)
            {
                // Slots whose GUIDs were deleted on the cloud are deleted locally first and
                // dropped from the map, so they are not matched against cloud slots below.
                RemoveLocalSlotsMarkedForDeletion(localSlotInfos);
            }
            
            int slotSyncedAmount = 0;
            foreach (CloudSlotData cloudSlotData in _cloudSlotsData) {
                // Stays INVALID_SLOT_INDEX (-1) when no local slot is paired; ContainsKey(-1) is
                // then false, so the code after the inner loop takes its else branch.
                int slotIndexSynced = INVALID_SLOT_INDEX;

                foreach (KeyValuePair<int, SaveLoadUtility.SerializedSaveDataInfo> localSlot in localSlotInfos) {
                    int localIndex = localSlot.Key;
                    SaveLoadUtility.SerializedSaveDataInfo slotInfo = localSlot.Value;
                    if (cloudSlotData.SlotGUID == slotInfo.SlotGUID) { 
                        cloudSlotData.LocalSlotIndex = localIndex;
                        
                        List<string> localChecksums = SaveLoadUtility.GetAllFileChecksumsInSlot(localIndex);
                        localChecksums.Sort();
                        bool checksumsMatch = false;
                        // Check if unordered unordered equal
                        while (true){
                            // Reset before the fetch so a value left over from an earlier slot
                            // cannot end this one.
                            _cloudSlotDataChanged = false;
                            if (CloudSaveTools.EqualsIgnoringOrder(localChecksums, cloudSlotData.GetChecksums())) {
                                cloudSlotData.IsSynced = true;
                                checksumsMatch = true;
                                break;
                            } else {
                                
                                // Unity runs a yielded IEnumerator to completion before resuming,
                                // so _cloudSaveInfo and the flags it sets are ready below.
                                yield return CoroutineGetSaveFileOnCloud(cloudSlotData);
                                if (_cloudSlotDataChanged) {
                                    yield return null;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // The checks run in order: checksums match, then download failed, then
                        // unreadable header, and only then the user conflict.
                        if (checksumsMatch) {
                            slotIndexSynced = localIndex;
                            slotSyncedAmount++;
                            break;
                        }
                            
                        // When the download failed, the cloud slot is left as it is and the local copy is kept.
                        if (_cloudSaveDownloadFailed) {
                            // This pairs the local slot, so it leaves localSlotInfos, but IsSynced
                            // stays false and no data is moved in either direction.
                            slotIndexSynced = localIndex;
                            break;
                        }

                        if (_cloudSaveInfo == null) {
                            // The cloud slot is only queued here; its folder is deleted after the
                            // outer loop.
                            _markedForDeletion.Add(cloudSlotData);
                            break;
                        }

                        var ConflictPopup = MainMenuSyncingController.Instance.SaveSlotConflictDialog;
                        ConflictPopup.Reset();
                        var info = SaveLoadUtility.GetSaveDataInfo();
                        // Local scenario name and timestamp come from SaveLoadUtility; the cloud
                        // ones come from the header downloaded into _cloudSaveInfo.
                        ConflictPopup.FillConflictUI(localIndex, info.ScenarioName, _cloudSaveInfo.ScenarioName, info.Timestamp, _cloudSaveInfo.Timestamp);
                        ConflictPopup.Show();
                        // A visible SSO dialog and the syncing panel are both closed while the
                        // conflict dialog waits for an answer.
                        var ssoManager = (NGUI_SSOManager) FindObjectOfType(typeof(NGUI_SSOManager), true);
                        if (ssoManager != null && ssoManager.IsVisible) {
                            ssoManager.OnCloseSSODialog();
                        }
                        HideSyncingUI();
                        // Polls once per frame until the dialog sets UploadToCloudChoice; a value
                        // of true means keep the local slot.
                        while (!ConflictPopup.UploadToCloudChoice.HasValue) {
                            yield return null;
                        }

                        bool useLocal = ConflictPopup.UploadToCloudChoice.Value;
                        // Cleared so the next conflict waits for a fresh answer instead of reusing
                        // this one.
                        ConflictPopup.UploadToCloudChoice = null;
                        ConflictPopup.Hide();
                        DisplaySyncingUI();
                        
						if (useLocal) {
                            // Force the local choice to go to the server
                            yield return CoroutineDeleteSlotFromS3Bucket(cloudSlotData);
                            UploadSlotData(localIndex);
                        }
                        else {
                            // DownloadS3Bucket Or File
                            SaveLoadUtility.DeleteSlot(localIndex);
                            // The local slot is deleted first, then the cloud slot is downloaded
                            // into the same index.
                            yield return CoroutineDownloadSlotFromS3Bucket(cloudSlotData, localIndex);
                        }

                        cloudSlotData.IsSynced = true;
                        slotIndexSynced = localIndex;
                        slotSyncedAmount++;
                        break;                      
                    }
                }
                
                // Pairing consumes the local slot, so no later cloud slot can claim it.
                if (localSlotInfos.ContainsKey(slotIndexSynced)) {
                    localSlotInfos.Remove(slotIndexSynced);
                }
                // Download found GUID on cloud to a free local index
                else if (!cloudSlotData.IsSynced) {
                    var freeIndex = SaveLoadUtility.GetFirstFreeSlotIndex();
                    // When every local slot is taken, the cloud slot is skipped and stays
                    // unsynced.
                    if (freeIndex != INVALID_SLOT_INDEX) {
                        yield return CoroutineDownloadSlotFromS3Bucket(cloudSlotData, freeIndex);
                        slotSyncedAmount++;
                    }
                }
            }

            // Runs after the loop over _cloudSlotsData ends, so removing entries from it here does
            // not disturb that enumeration.
            if (!FENVIBEXTools.IsNullOrEmpty(_markedForDeletion)) {
                foreach (CloudSlotData slotToRemove in _markedForDeletion) {
                    yield return CoroutineDeleteCloudSlotFolder(slotToRemove.SlotGUID);
                    _cloudSlotsData.Remove(slotToRemove);
                }
            }
        }
        
        /// <summary>
        /// Downloads the save header for comparison; if it downloads but cannot be read, the save, log and
        /// game-data files are deleted from the cloud slot and the change flag is set.
        /// </summary>
        protected IEnumerator CoroutineGetSaveFileOnCloud(CloudSlotData cloudSlotData) {
            
            // All three flags are reset on each call; AssignCloudSaveInfo sets
            // _cloudSaveDownloaded and _cloudSaveInfo when the download succeeds.
            _cloudSaveInfo = null;
            _cloudSaveDownloaded = false;
            _cloudSaveDownloadFailed = false;
            const string saveFile = "MoM_SaveGame";
            // DownloadS3Bucket
            var downloadSlotFilesToCompareInfo = DownloadSaveFileToCompare(cloudSlotData.SlotGUID, saveFile);
            // Checks the Task once per frame. IsCompleted is also true for a faulted or cancelled
            // Task, so an exception does not stall this coroutine.
            yield return new WaitUntil(() => downloadSlotFilesToCompareInfo.IsCompleted);

            // A missed download counts as a failure only if the slot's file list says the save
            // exists. If the save is absent from the list, the code falls through to the deletion
            // branch below.
            if (!_cloudSaveDownloaded && cloudSlotData.FilesData.Exists(f => f.FileName == saveFile)) {
                FENVIBEXDebug.LogErrorFormat("Cannot download save file for comparison for GUID {0}", cloudSlotData.SlotGUID);
                _cloudSaveDownloadFailed = true;
                yield break;
            }

            // Reached when the header was null or the file was absent. The save is removed from S3
            // and from the slot's file list, and the log and game-data files follow.
            if (_cloudSaveInfo == null) {
                yield return CoroutineDeleteFileFromS3Bucket(cloudSlotData.SlotGUID, saveFile);
                cloudSlotData.RemoveFileData(saveFile);
                // saveFile has no extension, so this branch always runs here.
                if (!Path.HasExtension(saveFile)) {
                    // Also delete the unzipped data, LogFile and GameData
                    const string logFileName = "Log";
                    yield return CoroutineDeleteFileFromS3Bucket(cloudSlotData.SlotGUID, logFileName);
                    cloudSlotData.RemoveFileData(logFileName);

                    // Example: "GameData" plus ".dat" gives "GameData.dat".
                    const string gameDataFileName = "GameData" + DAT_fILE_EXT;
                    yield return CoroutineDeleteFileFromS3Bucket(cloudSlotData.SlotGUID, gameDataFileName);
                    cloudSlotData.RemoveFileData(gameDataFileName);
                }

                _cloudSlotDataChanged = true;
                yield break;
            }
        }

        protected override void UploadSlotData(int slotIndex) {

            var slotGUID = SaveLoadUtility.GetSaveSlotGUID(slotIndex);
            // Without a GUID there is no S3 folder to upload to, so nothing is sent.
            if (string.IsNullOrEmpty(slotGUID)) {
                FENVIBEXDebug.LogErrorFormat("Cannot find GUID for save file at index {0}", slotIndex);
                return;
            }
            
            // The key on S3 is "GUID"/SAVE_NAME.extension --> The zipped or noZipped file depending on the platform.
            var local = SaveLoadUtility.GetFilePath(slotIndex);
            // Each file gets its own coroutine. They run concurrently, and this method returns
            // before any upload finishes.
            StartCoroutine(CoroutineUploadFileToS3Bucket(local, slotIndex, slotGUID));

            var logFile = SaveLoadUtility.GetLogFilePath(slotIndex);
            if (File.Exists(logFile)) {
                StartCoroutine(CoroutineUploadFileToS3Bucket(logFile, slotIndex, slotGUID));
            }

            // GameData.GameDataPath is one path that does not depend on slotIndex, uploaded into
            // this slot's GUID folder.
            var gameData = GameData.GameDataPath;
            if (File.Exists(gameData)) {
                StartCoroutine(CoroutineUploadFileToS3Bucket(gameData, slotIndex, slotGUID));
            }
        }

        protected override IEnumerator CoroutineManuallyDeleteCloudSlot(int slotIndex) {
            // A slot without a GUID deletes nothing and just yields once.
            string slotGUID = SaveLoadUtility.GetSaveSlotGUID(slotIndex);
            if (!string.IsNullOrEmpty(slotGUID)) {
                yield return CoroutineManuallyDeleteCloudSlot(slotGUID);
            }
            yield return null;
        }
        
        /// <summary>
        /// Classifies files by name. Any name containing "Log" passes. A name with no extension is
        /// read as a save file, a name containing ".dat" is read as game data, and any other name
        /// passes. A failed read deletes the file through DeleteInvalidFile and returns false.
        /// </summary>
        protected override bool ValidateDownloadedFile(string tempFilePath, string fileName, string slotGUID) {
            // We do not check our Log files, since a hard crash could save an unreadable Log (not really an issue except for players not sharing their Logs)
            if (fileName.Contains("Log")) { return true;}
            
            if (!Path.HasExtension(fileName)) {

                var saveData = GameSerializer.getSaveDataFromFile(tempFilePath);
                // The deserialization of gameSaveData succeeded so we validate the file, else we delete it as it is invalid
                if (saveData == null) {
                    DeleteInvalidFile(tempFilePath, slotGUID, fileName);
                    return false;
                }
            }
            else if (fileName.Contains(DAT_fILE_EXT)) {

                var saveData = GameSerializer.getSaveGameDataFromFile(tempFilePath);
                // The deserialization of gameSaveData succeeded so we validate the file, else we delete it as it is invalid
                if (saveData == null) {
                    DeleteInvalidFile(tempFilePath, slotGUID, fileName);
                    return false;
                }
            }
            return true;
        }

        protected async Task DownloadSaveFileToCompare(string saveGUID, string fileName) {
            // The key is "<GUID>/<fileName>"; for example, GUID "abc" with "MoM_SaveGame" gives
            // "abc/MoM_SaveGame".
            string cloudFileKey = string.Format("{0}/{1}", saveGUID, fileName);
            await AWSConfig.DownloadObjectFromS3Async(cloudFileKey, AssignCloudSaveInfo);
        }

        protected void AssignCloudSaveInfo(string tempFilePath) {
            // The flag is set before parsing. A file that downloads but gives null info therefore
            // leaves the flag true and _cloudSaveInfo null, which CoroutineGetSaveFileOnCloud
            // treats as an invalid cloud save.
            _cloudSaveDownloaded = true;
            _cloudSaveInfo = SaveLoadUtility.GetSaveDataInfo(tempFilePath);
        }

        private void RemoveLocalSlotsMarkedForDeletion(Dictionary<int, SaveLoadUtility.SerializedSaveDataInfo> localSlotInfos)
        {
            // Indices are collected and removed after the loop because a Dictionary cannot be
            // modified while it is being enumerated.
            List<int> slotsToRemove = new List<int>();
            
            foreach (var localSlot in localSlotInfos)
            {
                if (_deletedGUIDsOnCloud != null && _deletedGUIDsOnCloud.GUIDs != null)
                {
                    string slotGUID = localSlot.Value.SlotGUID;
                    int slotIndex = localSlot.Key;
                    if (_deletedGUIDsOnCloud.GUIDs.Contains(slotGUID))
                    {
                        SaveLoadUtility.DeleteSlot(slotIndex);
                        FENVIBEXTools.AddUniqueItem(slotsToRemove, slotIndex);
                    }
                }
                    
            }
                
            foreach (int index in slotsToRemove)
            {
                localSlotInfos.Remove(index);
            }
        }
        
        private IEnumerator CoroutineHideSyncFailed(float displayTime = 5.0f) {
            
            // Waits displayTime seconds before playing the failure tween in reverse, which hides
            // the panel.
            yield return new WaitForSeconds(displayTime);
            
            if (MainMenuSyncingController.IsInitialized) {
                // Currently ExtensionTween playAfterAction only works with the hide
                FENVIBEXTools.ResetPlayReverse(MainMenuSyncingController.Instance.SyncingFailedTween);
            }

        }
        #endregion

    }
}
