/*
 * Keeps a list of save slots stored in an S3 bucket and brings it in line with the save files on
 * disk, through coroutines on a singleton MonoBehaviour. A full sync lists the bucket into
 * _cloudSlotsData and downloads the DeletedGUIDs index when the listing saw it. It then downloads,
 * uploads or hands off to the subclass's comparison, depending on which side has data. Each
 * network call adds a prefixed marker to _currentRequests that its completion callback removes,
 * and those markers drive both the wait loops and the stall watchdog. Upload results collect in
 * _temporaryDataToAdd and are merged into the slot list only after the uploads finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TorsaNix.Foundation;
using Amazon.S3.Model;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.Core.CloudSave
{
    /// <summary>
    /// Main class of GalterixConnect cloud saving.
    /// </summary>
    public abstract class CloudSaveController : SingletonBehaviour<CloudSaveController>
    {
        #region Protected Members

        /// <summary>
        /// One entry per slot GUID found in the bucket. Each listing rebuilds it from scratch,
        /// finished uploads extend it and deletions trim it.
        /// </summary>
        protected List<CloudSlotData> _cloudSlotsData = new List<CloudSlotData>();
        /// <summary>
        /// Scratch list that CoroutineUploadFileToS3Bucket fills after each upload. It is cleared
        /// at the start of a sync and merged into _cloudSlotsData at the end, so slots uploaded
        /// during a run do not show up in the slot list mid-sync.
        /// </summary>
        protected List<CloudSlotData> _temporaryDataToAdd = new List<CloudSlotData>();
        [SerializeField]
        protected DeletedGUIDsOnCloud _deletedGUIDsOnCloud = new DeletedGUIDsOnCloud();
        /// <summary>
        /// Pending-request markers such as "list/", "upload/abc/Save.sav" or
        /// "download/DeletedGUIDs". IsSynced is false while any remain, and the watchdog counts any
        /// change to this list as progress.
        /// </summary>
        protected List<string> _currentRequests = new List<string>();
        protected string _temporaryDirectory; // Contains the output directory.
        protected bool _isSyncing; // Checks if CSC instance is synching files.
        private bool _hasFileSynced = false;
        /// <summary>
        /// Set only by the bucket listing when a two-part key ending in "DeletedGUIDs" is seen, and
        /// cleared after that file is uploaded. It decides whether a full sync downloads the index.
        /// </summary>
        protected bool _deletedGUIDsFileExists;
        /// <summary>
        /// Seconds CoroutineWaitForAWSInitialization keeps polling before giving up.
        /// </summary>
        protected const float AWS_TIME_OUT = 10.0f;
        /// <summary>
        /// Seconds the request list may stay unchanged before CoroutineSyncTimedOut aborts the run.
        /// </summary>
        protected const int SYNCING_TIME_OUT = 20;
        /// <summary>
        /// Upload limit in bytes. A file is skipped only when strictly larger, so a file of exactly
        /// 1,000,000 bytes is still uploaded.
        /// </summary>
        protected const int MAX_SAVE_FILE_SIZE = 1000000; // 1mb
        [System.Serializable]
        public class DeletedGUIDsOnCloud
        {
            public List<string> GUIDs = new List<string>();
        }
        
        #endregion

        #region Singleton basic funcionality

        protected CloudSaveController()
        {
        }

        /// <summary>
        /// Assigns fresh lists rather than clearing them and resolves the temp directory used for
        /// the DeletedGUIDs upload. _hasFileSynced keeps its value.
        /// </summary>
        protected override void Initialize()
        {
            _cloudSlotsData = new List<CloudSlotData>();
            _temporaryDataToAdd = new List<CloudSlotData>();
            _currentRequests = new List<string>();
            _isSyncing = false;
            _deletedGUIDsFileExists = false;
            _temporaryDirectory = System.IO.Path.GetTempPath();
        }

        /// <summary>
        /// Called when a listing fails or the watchdog fires. It empties all tracked state but
        /// leaves _temporaryDirectory and _hasFileSynced as they were, and it does not stop running
        /// coroutines itself.
        /// </summary>
        public void Reset()
        {
            _cloudSlotsData.Clear();
            _temporaryDataToAdd.Clear();
            _currentRequests.Clear();
            _deletedGUIDsOnCloud.GUIDs.Clear();
            _isSyncing = false;
            _deletedGUIDsFileExists = false;
        }
        #endregion

        #region UI Methods

        public abstract void ClearLocalSyncedSlots();
        protected abstract void UploadSlotData(int slotIndex);
        protected abstract void UploadAllLocalFiles();
        public abstract void DisplaySyncingUI();
        public abstract void HideSyncingUI();
        protected abstract void DisplaySyncFailedUI();

        #endregion

        #region File System Management (Implementation Required)

        protected abstract string SlotIndexDirectory(int slotIndex);
        protected abstract List<string> GetAllSlotFilePaths(int slotIndex);

        #endregion

        #region GalterixConnect Specific Methods

        /// <summary>
        /// Is AWS initialized and the user identified?
        /// </summary>
        public static bool IsAWSInitializedAndIdentified
        {
            get
            {
                // Every Cognito and S3 setting must be non-empty and the S3 client ready. Any
                // missing value makes sync coroutines wait in CoroutineWaitForAWSInitialization
                // and then give up.
                return (CoreApplication.HasInstance && AWSConfig != null
                                                    && !string.IsNullOrEmpty(AWSConfig.IdentityId)
                                                    && !string.IsNullOrEmpty(AWSConfig.CognitoToken)
                                                    && !string.IsNullOrEmpty(AWSConfig.IdentityPoolId)
                                                    && !string.IsNullOrEmpty(AWSConfig.S3BucketName)
                                                    && !string.IsNullOrEmpty(AWSConfig.S3BucketRegionName)
                                                    && AWSConfig.IsS3ClientInitialized);
            }
        }

        /// <summary>
        /// Does the user have internet?
        /// </summary>
        public static bool HasInternetConnection
        {
            get
            {
                // Returns false whenever CoreApplication has no instance, before NetworkUtils is
                // touched.
                return CoreApplication.HasInstance && NetworkUtils.Instance.LatestNetworkStatus;
            }
        }

        public static bool HasInternetAndLoggedToGalterixConnect
        {
            get
            {
                return (CoreApplication.HasInstance && NetworkUtils.Instance.LatestNetworkStatus && CoreApplication.Instance.CommunityHub.HasPrivateScopeToken);
            }
        }

        public static bool LoggedToGalterixConnectButNoInternet
        {
            get
            {
                // Here the token comes from OAuthGate, whereas HasInternetAndLoggedToGalterixConnect
                // checks CommunityHub.
                return (CoreApplication.HasInstance && !NetworkUtils.Instance.LatestNetworkStatus && CoreApplication.Instance.OAuthGate.HasPrivateToken);
            }
        }

        public static bool CanSyncFiles
        {
            get
            {
                // Both the login and network check and the full AWS configuration must hold.
                // Otherwise IsSlotSynced reports false for every slot.
                return HasInternetAndLoggedToGalterixConnect && IsAWSInitializedAndIdentified;
            }
        }

        /// <summary>
        /// Set to true at the end of a completed full sync. Reset does not clear it, so only the
        /// setter can.
        /// </summary>
        public bool HasSyncedFiles
        {
            get { return _hasFileSynced; }
            set { _hasFileSynced = value; }
        }

        protected static TorsaNix.Network.AWS.AWSConfiguration AWSConfig
        {
            get
            {
                return CoreApplication.Instance.AWSConfiguration;
            }
        }

        /// <summary>
        /// Returns true if nothing is syncing, loading or saving.
        /// </summary>
        public bool IsSynced
        {
            // Requires both a clear flag and no marker left in _currentRequests, so a pending
            // download or delete still counts as unsynced after _isSyncing drops. The watchdog
            // loops on this value.
            get { return (!_isSyncing && _currentRequests.Count <= 0); }
        }

        /// <summary>
        /// Returns true while a sync is in progress.
        /// </summary>
        public bool IsSyncing
        {
            get { return _isSyncing; }
        }

        public bool HasCloudData
        {
            get { return _cloudSlotsData.Count > 0; }
        }

        public string AWSIdentityId
        {
            get { return AWSConfig.IdentityId; }
        }

        public abstract bool HasLocalData
        {
            get;
        }

        protected abstract int FirstSlotIndex
        {
            get;
        }

        #region Methods

        /// <summary>
        /// Entry point for a full sync. The _isSyncing guard keeps a second call from starting a
        /// parallel run, and without login or network the method only logs.
        /// </summary>
        public void SyncLocalAndCloud()
        {
            if (HasInternetAndLoggedToGalterixConnect)
            {
                // Check that a sync isn't already currently syncing files
                if (!_isSyncing)
                {
                    StartCoroutine(CoroutineSyncLocalAndCloud());
                }
                else
                {
                    Debug.Log("GalterixConnect is already syncing.");
                }
            }
            else
            {
                Debug.Log("Not logged in to GalterixConnect or no internet connection, can't Sync Cloud game files.");
            }
        }

        /// <summary>
        /// Only checks login and network, then starts the subclass's int overload.
        /// </summary>
        public void ManuallyDeleteCloudSlot(int slotIndex)
        {
            if (HasInternetAndLoggedToGalterixConnect)
            {
                StartCoroutine(CoroutineManuallyDeleteCloudSlot(slotIndex));
            }
            else
            {
                Debug.Log("Not logged in to GalterixConnect or no internet connection, can't delete cloud slot data.");
            }
        }

        /// <summary>
        /// Runs the single-slot sync and lets a caller yield on it. StartCoroutine runs the inner
        /// coroutine up to its first yield, which sets _isSyncing, so this loop ends once that flag
        /// drops on whichever path clears it.
        /// </summary>
        public IEnumerator CoroutineSyncCloudSlot(int slotIndex, string slotGUID)
        {
            StartCoroutine(CoroutineSyncCloudSlotImpl(slotIndex, slotGUID));
            yield return null;
            while (_isSyncing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Uploads every local file of one slot that is new or whose checksum differs from the
        /// cloud copy, then folds the upload records into the matching _cloudSlotsData entry. The
        /// watchdog started below can abort the run through Reset and StopAllCoroutines.
        /// </summary>
        private IEnumerator CoroutineSyncCloudSlotImpl(int slotIndex, string slotGUID)
        {
            _isSyncing = true;
            yield return CoroutineWaitForAWSInitialization();
            if (IsAWSInitializedAndIdentified)
            {
                StartCoroutine(CoroutineSyncTimedOut());
                Debug.LogFormat("Syncing save slot {0}", slotIndex);
                _temporaryDataToAdd.Clear();
                // Null when the slot was not in the last listing; every local file is then treated
                // as new.
                CloudSlotData cloudSlotData = _cloudSlotsData.Find(csd => csd.SlotGUID == slotGUID);
                List<FENVIBEX.MoM.SaveLoadUtility.LocalFileData> localSlotsData = FENVIBEX.MoM.SaveLoadUtility.GetLocalFilesData(slotIndex);
                foreach (FENVIBEX.MoM.SaveLoadUtility.LocalFileData localInfo in localSlotsData)
                {
                    bool cloudFileFound = false;
                    // Save file Found on cloud, compare checksums to see if the file needs to be re-Uploaded .
                    if (cloudSlotData != null)
                    {
                        foreach (CloudFileData cloudFileData in cloudSlotData.FilesData)
                        {
                            if (localInfo.FileName == cloudFileData.FileName)
                            {
                                cloudFileFound = true;
                                // Local file's checksum doesn't match. Re-Upload.
                                if (localInfo.Checksum != cloudFileData.CheckSum)
                                {
                                    // Uploads run one at a time, and each adds its record to
                                    // _temporaryDataToAdd when done.
                                    yield return CoroutineUploadFileToS3Bucket(localInfo.FilePath, slotIndex, slotGUID);
                                }

                                break;
                            }
                        }
                    }

                    // Local file was added, upload it.
                    if (!cloudFileFound)
                    {
                        yield return CoroutineUploadFileToS3Bucket(localInfo.FilePath, slotIndex, slotGUID);
                    }
                }

                // Records for other GUIDs are ignored. A slot not yet listed takes the first
                // matching record as a whole. For a known slot, each uploaded file is either added
                // or has its checksum updated; for example, a re-uploaded Save.sav replaces the
                // stored ETag with the local checksum.
                foreach (CloudSlotData tempData in _temporaryDataToAdd)
                {
                    if (tempData.SlotGUID == slotGUID)
                    {
                        if (cloudSlotData == null)
                        {
                            _cloudSlotsData.Add(tempData);
                            cloudSlotData = _cloudSlotsData.Find(csd => csd.SlotGUID == slotGUID);
                        }
                        else
                        {
                            foreach (CloudFileData tempFileData in tempData.FilesData)
                            {
                                CloudFileData cloudFileData = cloudSlotData.FilesData.Find(fData => fData.FileName == tempFileData.FileName);
                                if (cloudFileData == null)
                                {
                                    cloudSlotData.FilesData.Add(tempFileData);
                                }
                                else 
                                {
                                    cloudFileData.CheckSum = tempFileData.CheckSum;

                                }
                            }
                        }
                    }
                }

                // Marked synced once the loop ends, however many uploads were skipped or recorded.
                if (cloudSlotData != null)
                {
                    cloudSlotData.IsSynced = true;
                }
                _isSyncing = false;
            }
            else
            {
                // Reached when AWS is still not ready after the wait. Clearing the flag lets
                // CoroutineSyncCloudSlot stop waiting.
                Debug.LogErrorFormat("AWS initialization timed out after {0} seconds.", AWS_TIME_OUT);
                _isSyncing = false;
            }
        }

        /// <summary>
        /// Returns IsSynced of the first entry whose LocalSlotIndex equals slotIndex, and false
        /// when syncing is not possible or nothing matches. CoroutineDownloadSlotFromS3Bucket is
        /// where a slot gets bound to a local index.
        /// </summary>
        public bool IsSlotSynced(int slotIndex)
        {
            if (CanSyncFiles)
            {
                foreach (CloudSlotData cloudSlotData in _cloudSlotsData)
                {
                    if (cloudSlotData.LocalSlotIndex == slotIndex)
                    {
                        return cloudSlotData.IsSynced;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does the actual syncing, please don't use this unless you're sure of what you're doing and use 
        /// "SyncLocalAndCloud" Coroutine instead.
        /// </summary>
        /// <returns>Sync coroutine</returns>
        protected IEnumerator CoroutineSyncLocalAndCloud()
        {
            // Set before the AWS wait, so a second SyncLocalAndCloud call during the wait is
            // refused.
            _isSyncing = true;
            DisplaySyncingUI();
            yield return CoroutineWaitForAWSInitialization();

            if (IsAWSInitializedAndIdentified)
            {
                // Started before the listing so that a hung request anywhere in the sync is
                // caught. The watchdog ends itself once IsSynced turns true.
                StartCoroutine(CoroutineSyncTimedOut());
                yield return CoroutineListFilesOnS3Bucket();

                // GetFilesOnS3Bucket removes "list/" when it runs. A marker still present after
                // the task completes means the listing callback never ran and the slot list was
                // not rebuilt, so the run stops and StopAllCoroutines also ends the watchdog.
                if (_currentRequests.Find(request => request.Contains("list/")) != null)
                {
                    FENVIBEXDebug.LogError("An error occured when listing the files on the server, its not safe to sync. Sync stopped.");
                    Reset();
                    StopAllCoroutines();
                    DisplaySyncFailedUI();
                    yield break;
                }

                // Only fetched when the listing saw the object; otherwise _deletedGUIDsOnCloud
                // keeps its previous content.
                if (_deletedGUIDsFileExists)
                {
                    yield return CoroutineDownloadDeletedGUIDsFileFromS3Bucket();
                }

                // Captured once after the listing. The branches below act on these values even as
                // uploads or downloads change the underlying data.
                bool hasLocalData = HasLocalData;
                bool hasCloudData = HasCloudData;

                _temporaryDataToAdd.Clear();

                // No Cloud or local data
                if (!hasLocalData && !hasCloudData)
                {
                    // Returns before the merge, so _hasFileSynced is not set on this path.
                    _isSyncing = false;
                    yield break;
                }

                // No Local data but has cloud data: Download from Cloud.
                if (!hasLocalData && hasCloudData)
                {
                    // Cloud slots are written to consecutive local indices starting at
                    // FirstSlotIndex. For example, with FirstSlotIndex 1 and three cloud slots
                    // they land in 1, 2 and 3.
                    yield return CoroutineDownloadAllCloudFiles(FirstSlotIndex);
                    // Only upload markers are awaited here; each download already waited for its
                    // own task.
                    while (_currentRequests.Find(request => request.Contains("upload/")) != null)
                    {
                        yield return null;
                    }
                }

                // Has Local Data and no cloud data. Upload local data to cloud.
                else if (hasLocalData && !hasCloudData)
                {
                    // Not awaited directly. The subclass starts the uploads, and the loop below
                    // waits until UploadComplete has cleared every "upload/" marker.
                    UploadAllLocalFiles();

                    while (_currentRequests.Find(request => request.Contains("upload/")) != null)
                    {
                        yield return null;
                    }
                }

                // Has Both Cloud and Local Data, compare the two and sync accordingly.
                else if (hasLocalData && hasCloudData)
                {
                    // Any uploads the subclass comparison starts are drained by the loop below.
                    yield return CoroutineCompareCloudAndLocal();
                    while (_currentRequests.Find(request => request.Contains("upload/")) != null)
                    {
                        yield return null;
                    }
                }

                // Records from this run are marked synced and appended as new entries, without the
                // per-GUID merge that the single-slot sync does.
                foreach (CloudSlotData tempData in _temporaryDataToAdd)
                {
                    tempData.IsSynced = true;
                }

                _cloudSlotsData.AddRange(_temporaryDataToAdd);
                _isSyncing = false;
                // Set only when a run reaches this point; the early-return paths leave it
                // unchanged.
                _hasFileSynced = true;
            }
            else
            {
                Debug.LogErrorFormat("AWS initialization timed out after {0} seconds.", AWS_TIME_OUT);
                _isSyncing = false;
                yield break;
            }
        }

        protected abstract IEnumerator CoroutineCompareCloudAndLocal();

        protected abstract IEnumerator CoroutineManuallyDeleteCloudSlot(int slotIndex);

        /// <summary>
        /// Assigns local slot indices in list order, one per cloud slot, starting from the given
        /// index. Each slot finishes downloading before the next one starts.
        /// </summary>
        protected virtual IEnumerator CoroutineDownloadAllCloudFiles(int slotIndex)
        {
            foreach (CloudSlotData cloudSlotData in _cloudSlotsData)
            {
                yield return CoroutineDownloadSlotFromS3Bucket(cloudSlotData, slotIndex);
                slotIndex++;
            }
        }

        /// <summary>
        /// Deletes each file of the slot one at a time, drops the slot from the list, records its
        /// GUID in the deleted index and uploads that index. An empty or unknown GUID does nothing
        /// except clear _isSyncing.
        /// </summary>
        protected IEnumerator CoroutineManuallyDeleteCloudSlot(string guid)
        {
            _isSyncing = true;
            DisplaySyncingUI();
            yield return CoroutineWaitForAWSInitialization();
            if (IsAWSInitializedAndIdentified)
            {
                if (!string.IsNullOrEmpty(guid))
                {
					CloudSlotData cloudSlotData = _cloudSlotsData.Find(csd => csd.SlotGUID == guid);
                    if (cloudSlotData != null)
                    {
                        foreach (CloudFileData cloudFileData in cloudSlotData.FilesData)
                        {
                            yield return CoroutineDeleteFileFromS3Bucket(cloudSlotData.SlotGUID, cloudFileData.FileName);
                        }

                        _cloudSlotsData.Remove(cloudSlotData);
                        // AddUniqueItem keeps the GUID list free of duplicates when the same slot
                        // is deleted again.
                        FENVIBEXTools.AddUniqueItem(_deletedGUIDsOnCloud.GUIDs, cloudSlotData.SlotGUID);
                        yield return CoroutineUploadDeletedGUIDsFileToS3Bucket();
                    }
                }
                _isSyncing = false;
                yield break;
            }
            else
            {
                Debug.LogErrorFormat("AWS initialization timed out after {0} seconds.", AWS_TIME_OUT);
                _isSyncing = false;
                yield break;
            }
        }

        /// <summary>
        /// Removes a slot with a single delete call on the key "GUID/", because a null file name
        /// formats as empty, and drops the slot from the list. Unlike the manual delete, it leaves
        /// _isSyncing alone and does not update the deleted index.
        /// </summary>
        protected IEnumerator CoroutineDeleteCloudSlotFolder(string guid)
        {
            yield return CoroutineWaitForAWSInitialization();
            if (IsAWSInitializedAndIdentified)
            {
                if (!string.IsNullOrEmpty(guid))
                {
                    CloudSlotData cloudSlotData = _cloudSlotsData.Find(csd => csd.SlotGUID == guid);
                    if (cloudSlotData != null)
                    {
                        yield return CoroutineDeleteFileFromS3Bucket(cloudSlotData.SlotGUID, null);
                        _cloudSlotsData.Remove(cloudSlotData);
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("AWS initialization timed out after {0} seconds.", AWS_TIME_OUT);
                yield break;
            }
        }

        #endregion

        #region Communication With AWS S3

        /// <summary>
        /// Always yields one frame first. If AWS is still not ready, it polls every frame and sums
        /// frame time until AWS is ready or just over AWS_TIME_OUT has passed. The loop ends the
        /// same way on success and on timeout, so callers must recheck
        /// IsAWSInitializedAndIdentified afterwards.
        /// </summary>
        protected IEnumerator CoroutineWaitForAWSInitialization()
        {
            yield return null;
            if (!IsAWSInitializedAndIdentified)
            {
                float waitTime = 0.0f;
                while (!IsAWSInitializedAndIdentified && waitTime <= AWS_TIME_OUT)
                {
                    waitTime += Time.deltaTime;
                    yield return null;
                }
                Debug.LogFormat("Waited {0} seconds for AWS initialization", waitTime);
            }
        }

        /// <summary>
        /// Watchdog that ticks once per second while IsSynced is false. The run fails after
        /// SYNCING_TIME_OUT seconds with an unchanged request list, or after 120 ticks spent
        /// outside user input. For example, a lone "upload/abc/Save.sav" marker that never clears
        /// trips it after 20 seconds. Failure calls StopAllCoroutines, which also ends this
        /// coroutine.
        /// </summary>
        protected IEnumerator CoroutineSyncTimedOut()
        {
            // create a copy of the list for the loop
            List<string> requests = CloudSaveTools.DeepClone(_currentRequests);
            int secondsNothingHappened = 0;
            int arbitraryTimeOut = 120;
            while (!IsSynced)
            {
                yield return new WaitForSeconds(1);

                if (!WaitingForUserInput)
                {
                    arbitraryTimeOut--; // Arbitrary timeOut to prevent downloading/uploading to take forever.
                }

                // Waiting for user input counts as progress and pauses the 120-tick countdown, so
                // a prompt can stay open without tripping either limit.
                if (WaitingForUserInput || !CloudSaveTools.EqualsIgnoringOrder(_currentRequests, requests))
                {
                    secondsNothingHappened = 0;
                    // A copy is kept so later additions and removals show up when contents are
                    // compared, ignoring order.
                    requests = CloudSaveTools.DeepClone(_currentRequests);
                }
                else
                {
                    secondsNothingHappened++;
                }

                if (secondsNothingHappened >= SYNCING_TIME_OUT || arbitraryTimeOut <= 0)
                {
                    Debug.LogError("Timed out during GalterixConnect syncing or saving process!");

                    // reset things and stop
                    Reset();
                    StopAllCoroutines();
                    DisplaySyncFailedUI();
                }
            }
        }

        protected abstract bool WaitingForUserInput
        {
            get;
        }

        /// <summary>
        /// The callback, not the task, clears the "list/" marker. That is how
        /// CoroutineSyncLocalAndCloud tells a failed listing from a successful one.
        /// </summary>
        protected IEnumerator CoroutineListFilesOnS3Bucket()
        {
            FENVIBEXTools.AddUniqueItem(_currentRequests, "list/");

            Task listS3Objects = AWSConfig.ListObjectsFromS3Async(
                delegate (List<S3Object> files)
                {
                    GetFilesOnS3Bucket(files);
                }
            );

            yield return new WaitUntil(() => listS3Objects.IsCompleted);
        }

        /// <summary>
        /// Uploads one local file to the key "GUID/fileName"; for example, Save.sav in slot GUID
        /// abc goes to "abc/Save.sav". Files larger than MAX_SAVE_FILE_SIZE and binary files that
        /// fail the GameSerializer checks are skipped and leave no record.
        /// </summary>
        protected IEnumerator CoroutineUploadFileToS3Bucket(string filePath, int slotIndex, string saveFileGUID)
        {
            if (new FileInfo(filePath).Length > MAX_SAVE_FILE_SIZE)
            {
                Debug.LogWarningFormat("File at path '{0}' exceed the maximum size limit and won't be uploaded.", filePath);
                yield break;
            }

            // If the save file is a binary file then the serialization system should handle its verification.
            if (CloudSaveTools.IsFileBinary(filePath, 1))
            {
                // Extra little verification for GameData. Will still be overulled by game loading.
                if (filePath.Contains("GameData"))
                {
                    if (!GameSerializer.CheckBinaryGameData())
                    {
                        Debug.LogErrorFormat("File at path '{0}' is a unknown binary file and won't be uploaded.", filePath);
                        yield break;
                    }
                }

                // Runs for every binary file, including GameData files that already passed the
                // check above.
                if (!GameSerializer.CheckBinarySaveData())
                {
                    Debug.LogErrorFormat("File at path '{0}' is a unknown binary file and won't be uploaded.", filePath);
                    yield break;
                }
            }

            string path = CloudSaveTools.ForceForwardSlashes(filePath);
            string fileName = Path.GetFileName(path);
            string pathToUpload = string.Format("{0}/{1}", saveFileGUID, fileName);

            if (!string.IsNullOrEmpty(path))
            {
                Debug.LogFormat("Uploading save index {0}, path:{1}", slotIndex, path);

                // UploadComplete removes this marker through the callback below.
                FENVIBEXTools.AddUniqueItem(_currentRequests, "upload/" + pathToUpload);

                Task upload = AWSConfig.UploadObjectToS3Async(path, pathToUpload, () => UploadComplete(pathToUpload), new KeyValuePair<string, string>("x-amz-meta-title", ""));

                yield return new WaitUntil(() => upload.IsCompleted);
            }
            else
            {
                Debug.LogWarningFormat("Cannot find file path of save file at index slot {0}", slotIndex);
                yield break;
            }

            // Recorded once the task finishes, using the local file's checksum, whether or not the
            // callback cleared the marker. This record feeds the merge at the end of the sync.
            CloudSaveTools.AddCloudSlotData(_temporaryDataToAdd, saveFileGUID, fileName, CloudSaveTools.GetFileChecksum(filePath), slotIndex);
        }

        /// <summary>
        /// Downloads each file of a slot in turn, then binds the slot to the given local index and
        /// marks it synced. A foreach variable is fresh on each iteration, so each callback sees
        /// its own cdf and passes the right file name to SaveDownloadedFile.
        /// </summary>
        protected IEnumerator CoroutineDownloadSlotFromS3Bucket(CloudSlotData cloudSlotData, int slotIndex)
        {
            foreach (CloudFileData cdf in cloudSlotData.FilesData)
            {
                string filePath = string.Format("{0}/{1}", cloudSlotData.SlotGUID, cdf.FileName);

                FENVIBEXTools.AddUniqueItem(_currentRequests, "download/" + filePath);

                Task download = AWSConfig.DownloadObjectFromS3Async(filePath, delegate (string tempFilePath)
                {
                    SaveDownloadedFile(tempFilePath, cdf.FileName, cloudSlotData.SlotGUID, slotIndex);
                });

                yield return new WaitUntil(() => download.IsCompleted);
            }
            cloudSlotData.LocalSlotIndex = slotIndex;
            cloudSlotData.IsSynced = true;
        }

        /// <summary>
        /// With no file name the key becomes "GUID/", because a null formats as an empty string.
        /// </summary>
        protected IEnumerator CoroutineDeleteFileFromS3Bucket(string saveGUID, string fileName = null)
        {
            string filePath = string.Format("{0}/{1}", saveGUID, fileName);

            FENVIBEXTools.AddUniqueItem(_currentRequests, "delete/" + filePath);

            Task delete = AWSConfig.DeleteObjectFromS3Async(filePath, () => DeletionComplete(filePath));

            yield return new WaitUntil(() => delete.IsCompleted);
			Debug.LogFormat("Deleted {0}/{1} from the cloud", saveGUID, fileName);
        }

        /// <summary>
        /// Uses the same per-file deletion as the manual delete, but the slot stays in
        /// _cloudSlotsData and the deleted index is untouched.
        /// </summary>
        protected IEnumerator CoroutineDeleteSlotFromS3Bucket(CloudSlotData cloudSlotData)
        {
            foreach (CloudFileData cdf in cloudSlotData.FilesData)
            {
                string filePath = string.Format("{0}/{1}", cloudSlotData.SlotGUID, cdf.FileName);

                FENVIBEXTools.AddUniqueItem(_currentRequests, "delete/" + filePath);

                Task deleteCloudFile = AWSConfig.DeleteObjectFromS3Async(filePath, () => DeletionComplete(filePath));

                yield return new WaitUntil(() => deleteCloudFile.IsCompleted);
            }
        }

        /// <summary>
        /// Clears the index first, so if the callback gets no file the index stays empty.
        /// </summary>
        protected IEnumerator CoroutineDownloadDeletedGUIDsFileFromS3Bucket()
        {
            _deletedGUIDsOnCloud.GUIDs.Clear();

            FENVIBEXTools.AddUniqueItem(_currentRequests, "download/" + "DeletedGUIDs");

            Task download = AWSConfig.DownloadObjectFromS3Async("DeletedGUIDs", delegate (string tempFilePath)
            {
                GetDeletedGUIDsOnCloud(tempFilePath);
            });

            yield return new WaitUntil(() => download.IsCompleted);
        }


        /// <summary>
        /// Serializes the index to a randomly named temp file and uploads it under the fixed key
        /// "DeletedGUIDs". After the task ends, it clears _deletedGUIDsFileExists and deletes the
        /// temp file.
        /// </summary>
        protected IEnumerator CoroutineUploadDeletedGUIDsFileToS3Bucket()
        {
            string tempLocation = Path.Combine(_temporaryDirectory, Path.GetRandomFileName());

            if (File.Exists(tempLocation))
                File.Delete(tempLocation);
            if (!File.Exists(tempLocation))
                IOUtility.WriteJsonToFile(_deletedGUIDsOnCloud, tempLocation, true, false);

            string path = CloudSaveTools.ForceForwardSlashes(tempLocation);

            FENVIBEXTools.AddUniqueItem(_currentRequests, "upload/" + "DeletedGUIDs");

            Task upload = AWSConfig.UploadObjectToS3Async(path, "DeletedGUIDs", () => UploadComplete("DeletedGUIDs"), new KeyValuePair<string, string>("x-amz-meta-title", ""));

            yield return new WaitUntil(() => upload.IsCompleted);
            _deletedGUIDsFileExists = false;
            File.Delete(tempLocation);
        }


        #endregion

        #region Callbacks

        /// <summary>
        /// Rebuilds _cloudSlotsData from the listing. A three-part key such as "x/abc/Save.sav"
        /// becomes file Save.sav in slot abc, with the ETag minus its quotes as checksum, and the
        /// first part is ignored. A two-part key ending in DeletedGUIDs only sets the flag, and any
        /// other key is logged.
        /// </summary>
        protected void GetFilesOnS3Bucket(List<S3Object> files)
        {
            _currentRequests.Remove("list/");

            _cloudSlotsData.Clear();

            foreach (S3Object cloudFile in files)
            {
                string[] cloudFileSplit = cloudFile.Key.Split('/');

                bool foundUnknownFile = true;
                if (cloudFileSplit != null)
                {
                    // Save File
                    if (cloudFileSplit.Length == 3)
                    {
                        string fileName = cloudFileSplit[cloudFileSplit.Length - 1];
                        string guid     = cloudFileSplit[cloudFileSplit.Length - 2];

                        string checkSum = cloudFile.ETag.Replace("\"", "");

                        // -2 is passed as the slot index for every listed file.
                        CloudSaveTools.AddCloudSlotData(_cloudSlotsData, guid, fileName, checkSum, -2);
                        foundUnknownFile = false;
                    }
                    else if(cloudFileSplit.Length == 2)
                    {
                        // Deleted GUIDs
                        if(cloudFileSplit[cloudFileSplit.Length - 1] == "DeletedGUIDs")
                        {
                            _deletedGUIDsFileExists = true;
                            foundUnknownFile = false;
                        }
                    }
                }

                if (foundUnknownFile)
                {
                    Debug.LogErrorFormat("Something went wrong while getting information from file with key: {0}", cloudFile.Key);
                }
            }

            return;
        }

        /// <summary>
        /// The marker is cleared before validation, so a rejected file still counts as finished. A
        /// valid file is moved from the temp path into SlotIndexDirectory(slotIndex), and the
        /// directory is created when needed. File.Move throws if a file with that name is already
        /// there.
        /// </summary>
        protected void SaveDownloadedFile(string tempFilePath, string fileName, string slotGUID, int slotIndex)
        {
            string filePath = string.Format("{0}/{1}", slotGUID, fileName);
            _currentRequests.Remove("download/" + filePath);

            if(!ValidateDownloadedFile(tempFilePath, fileName, slotGUID))
            {
                return;
            }

            string directoryPath = SlotIndexDirectory(slotIndex);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            File.Move(tempFilePath, string.Format("{0}/{1}", directoryPath, fileName));
        }

        protected abstract bool ValidateDownloadedFile(string tempFilePath, string fileName, string slotGUID);

        /// <summary>
        /// Starts the cloud deletion without waiting for it and removes the local file at once.
        /// </summary>
        protected void DeleteInvalidFile(string localFilePath, string slotGUID, string fileName)
        {
            Debug.LogWarningFormat("Removing invalid file from the cloud: {0}", string.Format("{0}/{1}", slotGUID, fileName));
            StartCoroutine(CoroutineDeleteFileFromS3Bucket(slotGUID, fileName));
            File.Delete(localFilePath);
        }

        /// <summary>
        /// Replaces the whole index object from the JSON file, then deletes the file. An empty path
        /// leaves the already-cleared index as it is, and the marker is removed either way.
        /// </summary>
        protected void GetDeletedGUIDsOnCloud(string tempFilePath)
        {
            if (!string.IsNullOrEmpty(tempFilePath))
            {
                _deletedGUIDsOnCloud = IOUtility.ReadJsonFromFile<DeletedGUIDsOnCloud>(tempFilePath);
                File.Delete(tempFilePath);
            }
            else
            {
                Debug.LogWarning("Deleted GUIDs file not found on cloud!");
            }
            _currentRequests.Remove("download/DeletedGUIDs");
        }

        /// <summary>
        /// Callers pass the bare key; the prefix is added here to match the marker set before the
        /// upload.
        /// </summary>
        protected void UploadComplete(string uploadedPath)
        {
            _currentRequests.Remove("upload/" + uploadedPath);
        }

        /// <summary>
        /// Same prefix matching as UploadComplete, for markers set by the delete coroutines.
        /// </summary>
        protected void DeletionComplete(string fileDeleted)
        {
            _currentRequests.Remove("delete/" + fileDeleted);
        }
        #endregion
        #endregion

        #region Testing Methods

        private static string PREF_FORCE_ASMOCONNECT_SYNCING_HANG = "Testing_ForceGalterixConnectSyncingHang";

        public static bool ForceGalterixConnectSyncingHang
        {
            get { return false; }
            set { }
        }

        #endregion
    }
}
