/*
 * Sample save manager that uploads, downloads, deletes and lists a zipped save on S3 through
 * CoreApplication's AWS configuration. A download is unzipped into a per-archive folder under
 * savesFolder, and its .jpg, .mp3 and .txt files are loaded by GameDataSample coroutines. Each
 * load raises a callback that Start wires to the cover image, audio source and lyrics text. Start
 * has to run before ReadSaveFile, since it sets the handlers and the data path that the unzip step
 * uses. All S3 calls start on the thread pool and report back only through their completion
 * callbacks.
 */
using TorsaNix.Foundation;
using TorsaNix.Network.RestApi;
using TorsaNix.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GameManagerSample : MonoBehaviour
{
    delegate void ProgressDelegate(string sMessage);

    #region Data Members

    /// <summary>
    /// Relative paths resolve against the process working directory; the file-name part of this
    /// path is also the S3 object key.
    /// </summary>
    [SerializeField] private string pathToSaveFile = "./_TestData/save.zip";
    [SerializeField] private string savesFolder = "./_TestData/saves/";
    /// <summary>
    /// Start replaces this instance; the initializer only keeps the field non-null until then.
    /// </summary>
    private GameSaveSample sampleSave = new GameSaveSample();
    /// <summary>
    /// Cached in Start so UnzipSaveFile can build absolute paths from it later.
    /// </summary>
    private string m_ApplicationDataPath;

    public Image albumCover;
    public AudioSource song;
    public TextMeshProUGUI songLyrics;

    #endregion

    #region Unity Methods

    private void Start()
    {
        // Set data to save
        sampleSave = new GameSaveSample();
        // The game name travels as the S3 title metadata when the save is uploaded.
        sampleSave.m_Game = "Asmotest";
        sampleSave.m_PathToSaveFile = pathToSaveFile;

        // Get current folder location
        m_ApplicationDataPath = Application.dataPath;

        // Update UI on data change
        sampleSave.m_Data.onAlbumCoverUpdated += UpdateAlbumCover;
        // Subscriptions are made on the same GameDataSample whose Load coroutines UnzipSaveFile
        // starts, so every loaded file reaches the UI.
        sampleSave.m_Data.onSongUpdated += UpdateSong;
        sampleSave.m_Data.onLyricsUpdated += UpdateLyrics;

    }

    public void WriteSaveFile()
    {
        // Task.Run moves the call off the calling thread; when AWSConfiguration is null, ?. skips
        // the upload and FileSaved never runs.
        Task.Run(() =>
        {
            // Only the file name is used as the key, so "./_TestData/save.zip" is stored as
            // "save.zip", with m_Game as the x-amz-meta-title header.
            return CoreApplication.Instance.AWSConfiguration?.UploadObjectToS3Async(sampleSave.m_PathToSaveFile, Path.GetFileName(sampleSave.m_PathToSaveFile)
                , () => { FileSaved(); }
                , new KeyValuePair<string, string>("x-amz-meta-title", sampleSave.m_Game));
        });
    }

    public void ReadSaveFile()
    {
        Task.Run(() =>
        {
            // Fetches the object under the same file-name key and hands the local download path to
            // UnzipSaveFile, which deletes the archive after extracting it.
            return CoreApplication.Instance.AWSConfiguration?.DownloadObjectFromS3Async(Path.GetFileName(pathToSaveFile), (downloadedFile) => { UnzipSaveFile(downloadedFile, true); });
        });
    }

    public void DeleteSaveFile()
    {
        Task.Run(() =>
        {
            // Removes the object keyed by the save's file name; FileDeleted only logs once the
            // deletion completes.
            return CoreApplication.Instance.AWSConfiguration?.DeleteObjectFromS3Async(Path.GetFileName(pathToSaveFile), () => { FileDeleted(); });
        });
    }

    public void ListSaveFiles()
    {
        Task.Run(() =>
        {
            // Lists the bucket's objects and passes them to DisplaySaveFiles.
            return CoreApplication.Instance.AWSConfiguration?.ListObjectsFromS3Async(objectsFound => { DisplaySaveFiles(objectsFound); });
        });
    }

    private void FileSaved()
    {
        GalterixLogger.Debug("Game Manager Sample", "File has been uploaded on S3 server");
    }

    private void FileDeleted()
    {
        GalterixLogger.Debug("Game Manager Sample", "File has been deleted from S3 server");
    }

    private void DisplaySaveFiles(List<Amazon.S3.Model.S3Object> _saveFiles)
    {
        // Logs the count first, then one line per object with its bucket, key and size in bytes.
        GalterixLogger.Debug("Game Manager Sample", string.Format("{0} file(s) found on S3 bucket '{1}'", _saveFiles.Count, CoreApplication.Instance.AWSConfiguration.S3BucketName));
        foreach (Amazon.S3.Model.S3Object save in _saveFiles)
        {
            GalterixLogger.Debug("Game Manager Sample", string.Format("> {0}.{1} : {2} bytes", save.BucketName, save.Key, save.Size));
        }
    }

    /// <summary>
    /// Extracts a downloaded archive into savesFolder/&lt;archive file name&gt;/ and starts one
    /// load coroutine per recognised file; a missing download only logs an error.
    /// </summary>
    private void UnzipSaveFile(string _downloadedFileLocation, bool _deleteAfter = true)
    {
        // Check if downloaded file exists to unzip it
        if (!File.Exists(_downloadedFileLocation))
        {
            Debug.LogError("Can't find downloaded file");
            return;
        }

        if (!Directory.Exists(savesFolder))
            Directory.CreateDirectory(savesFolder);

        string unzipLocation = Path.Combine(savesFolder,Path.GetFileName(_downloadedFileLocation));
        // Example: a download named "save.zip" extracts into "./_TestData/saves/save.zip/"; this
        // ZipFile.ExtractToDirectory overload does not overwrite, so it throws if an extracted
        // file already exists there.
        if (!Directory.Exists(unzipLocation))
            Directory.CreateDirectory(unzipLocation);

        // Extract archive
        ZipFile.ExtractToDirectory(_downloadedFileLocation, unzipLocation);

        // The archive is deleted only after extraction has succeeded, because a throw above never
        // reaches this line.
        if (_deleteAfter)
            File.Delete(_downloadedFileLocation);

        // Load downloaded stuff
        foreach (string extractedItem in Directory.GetFiles(unzipLocation))
        {
            string extension = Path.GetExtension(extractedItem);
            // Directory.GetFiles returns paths built on the relative savesFolder, so the path is
            // prefixed with the folder above Application.dataPath to make it absolute for the file
            // URL.
            string localFileLocation = m_ApplicationDataPath + "/../" + extractedItem;

            // Only top-level files whose extension is exactly ".jpg", ".mp3" or ".txt"
            // (case-sensitive) are loaded; others are ignored.
            if (extension == ".jpg")
            {
                CoreApplication.ExecuteCoroutine(sampleSave.m_Data.LoadCover(localFileLocation), true);
            }

            if (extension == ".mp3")
            {
                CoreApplication.ExecuteCoroutine(sampleSave.m_Data.LoadSong(localFileLocation), true);
            }

            if (extension == ".txt")
            {
                CoreApplication.ExecuteCoroutine(sampleSave.m_Data.LoadLyrics(localFileLocation), true);
            }
        }

    }

    private void UpdateAlbumCover(Texture2D _tex)
    {
        // The sprite covers the whole texture, with its pivot at the bottom-left corner
        // (Vector2.zero).
        albumCover.sprite = Sprite.Create(_tex, new Rect(0.0f, 0.0f, _tex.width, _tex.height), Vector2.zero);
    }

    private void UpdateSong(AudioClip _clip)
    {
        song.clip = _clip;
        // A newly loaded clip replaces the current one and starts playing right away.
        song.Play();
    }

    private void UpdateLyrics(string _lyrics)
    {
        songLyrics.text = _lyrics;
    }
    #endregion
}

/// <summary>
/// Data for one save: the game name used as upload metadata, the local archive path, and the media
/// loaded from a download.
/// </summary>
public class GameSaveSample
{
    public string m_Game = "Nordadex Sample Game";
    public string m_PathToSaveFile = "";
    public string m_Description = "";
    public DateTime m_SaveDateTime = DateTime.Now;
    public GameDataSample m_Data = new GameDataSample();

    /// <summary>
    /// Loads a cover, a song and lyrics from local files through UnityWebRequest and announces each
    /// through its Action; a missing file produces no callback.
    /// </summary>
    public class GameDataSample
    {
        private Texture2D m_AlbumCover;
        private string m_PathToAlbumCover;
        public Action<Texture2D> onAlbumCoverUpdated;

        public AudioClip m_Song;
        private string m_PathToSong;
        public Action<AudioClip> onSongUpdated;

        public string m_Lyrics;
        private string m_PathToLyrics;
        public Action<string> onLyricsUpdated;

        public IEnumerator LoadCover(string file)
        {

            if (File.Exists(file))
            {
                // UnityWebRequest needs a URL, so the absolute path is prefixed with the file
                // scheme.
                m_PathToAlbumCover = "file:///" + file;

                // Create a web request to load cover from local file
                using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(m_PathToAlbumCover))
                {
                    // Wait for server response 
                    yield return www.SendWebRequest();

                    // get image done
                    m_AlbumCover = DownloadHandlerTexture.GetContent(www);
                    // The callback fires only after the request finishes, one frame or more after
                    // the coroutine starts.
                    onAlbumCoverUpdated?.Invoke(m_AlbumCover);
                }
            }
        }

        public IEnumerator LoadSong(string file)
        {
            if (File.Exists(file))
            {
                m_PathToSong = "file:///" + file;

                // Create a web request to load the audio offline
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(m_PathToSong, AudioType.MPEG))
                {
                    // Wait for server response
                    yield return www.SendWebRequest();

                    // get song done
                    m_Song = DownloadHandlerAudioClip.GetContent(www);
                    onSongUpdated?.Invoke(m_Song);
                }
            }
        }

        public IEnumerator LoadLyrics(string file)
        {
            if (File.Exists(file))
            {
                m_PathToLyrics = "file:///" + file;

                // Create a web request to load text offline
                using (UnityWebRequest www = UnityWebRequest.Get(m_PathToLyrics))
                {
                    yield return www.SendWebRequest();

                    // get lyrics done
                    m_Lyrics = www.downloadHandler.text;
                    // The whole file's text is passed on as the lyrics.
                    onLyricsUpdated?.Invoke(m_Lyrics);
                }
            }
        }
    }

}
