using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using FENVIBEX.Common;
using FENVIBEX.Core.CloudSave;
using FENVIBEX.JIME.CloudSave;
using FENVIBEX.MoM;
using FENVIBEX.MoM.CloudSave;
using TorsaNix.Foundation;
using TorsaNix.Network;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>A moto_server (S3 and Cognito identity) on a free port of 127.0.0.1, from its answer until Dispose.</summary>
	public sealed class CloudMotoServer : IDisposable
	{
		readonly Process _process;
		public readonly string Url;

		public CloudMotoServer()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port;
			_process = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + port) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();
			using (var http = new HttpClient(new SocketsHttpHandler { UseProxy = false }))
			{
				for (var waited = Stopwatch.StartNew(); ; System.Threading.Thread.Sleep(100))
				{
					try
					{
						if (http.GetAsync(Url + "/").Result.IsSuccessStatusCode)
							return;
					}
					catch (AggregateException) when (waited.Elapsed < TimeSpan.FromSeconds(30) && !_process.HasExited) { }
				}
			}
		}

		public void Dispose()
		{
			if (!_process.HasExited)
				_process.Kill(true);
			_process.WaitForExit();
		}
	}

	/// <summary>
	/// The servers of the cloud save on this machine: one moto_server for the class, the settings
	/// that point the game's S3 client, its Cognito request and its connection probe at it, a fresh
	/// data folder, and the bucket the account service hands out.
	/// </summary>
	public sealed class CloudServersFixture : IDisposable
	{
		public readonly CloudMotoServer Moto;
		public readonly string Bucket = "mom-cloudsave-prod";

		public CloudServersFixture()
		{
			Moto = new CloudMotoServer();
			try
			{
				Prepare();
			}
			catch (Exception)
			{
				// xunit does not dispose a fixture whose constructor failed.
				Moto.Dispose();
				throw;
			}
		}

		void Prepare()
		{
			string dir = Path.Combine(Path.GetTempPath(), "cloudsave-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
			Environment.SetEnvironmentVariable("AWS_SHARED_CREDENTIALS_FILE", Path.Combine(dir, "aws-credentials"));
			Environment.SetEnvironmentVariable("AWS_CONFIG_FILE", Path.Combine(dir, "aws-config"));
			PointAt(Moto.Url);
			Environment.SetEnvironmentVariable("TORSANIX_S3_BUCKET", "mom-cloudsave-dev");
			using (var admin = Admin())
				admin.PutBucketAsync(Bucket).Wait();
		}

		public static void PointAt(string url)
		{
			Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", url);
			Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY", url);
			Environment.SetEnvironmentVariable("MOM_NETWORK_PROBE_URL", url + "/");
		}

		/// <summary>The test's own S3 client (the server side of the test).</summary>
		public AmazonS3Client Admin()
		{
			return new AmazonS3Client(new BasicAWSCredentials("admin", "admin"), RegionEndpoint.USEast1);
		}

		public void Dispose()
		{
			Moto.Dispose();
		}
	}

	public class CloudSaveTests : IClassFixture<CloudServersFixture>
	{
		const string Guid1 = "0000000000000000000000000000001";
		readonly CloudServersFixture _servers;

		public CloudSaveTests(CloudServersFixture servers)
		{
			_servers = servers;
			CloudServersFixture.PointAt(servers.Moto.Url);
		}

		class Menu
		{
			public MainMenuSyncingController Syncing;
			public UISaveSlotConflict Conflict;
			public GameObject ConflictPanel, DownloadButton;
			public UILabel LocalDate, RemoteDate, LocalName, CloudName;
			public UINoConnection NoConnection;
			public string IdentityId;
		}

		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go.AddComponent<T>();
		}

		/// <summary>Frames pass in real time too (as the engine's do), so the servers can answer.</summary>
		static bool Run(Func<bool> done, int maxFrames = 600)
		{
			bool ok = Engine.RunUntil(() => { System.Threading.Thread.Sleep(2); return done(); }, maxFrames);
			if (!ok)
				lock (UnityEngine.Debug.Lines) Assert.Fail("Not reached; log:\n" + string.Join("\n", UnityEngine.Debug.Lines.TakeLast(40)));
			return ok;
		}

		/// <summary>
		/// What the title screen holds for the cloud save (the syncing panels and dialogs, the cloud
		/// save controller, the network probe, the game serializer) and a signed-in player whose
		/// AWS identity is ready.
		/// </summary>
		Menu SignedInMenu()
		{
			Engine.Reset();
			AccountService.Reset();
			MoMDBManager.Initialize(Resources.Load<MoMDatabase>("Database/Database"));
			string saveDir = Path.Combine(FENVIBEXTools.GetWorkingDirectory(), "SavedGame");
			if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
			MasterMessageCache.CloseLogStream();
			if (File.Exists(MasterMessageCache.GetLogFilePath())) File.Delete(MasterMessageCache.GetLogFilePath());
			using (var admin = _servers.Admin())
				foreach (var o in admin.ListObjectsV2Async(new ListObjectsV2Request { BucketName = _servers.Bucket }).Result.S3Objects)
					admin.DeleteObjectAsync(_servers.Bucket, o.Key).Wait();

			var m = new Menu();
			new GameObject("Serializer").AddComponent<MoM_GameSerializer>();
			new GameObject("NetworkUtils").AddComponent<NetworkUtils>();

			var menu = new GameObject("MainMenuSyncing");
			m.Syncing = menu.AddComponent<MainMenuSyncingController>();
			m.Syncing.PanelGalterixConnectSyncing = Child<UIPanel>(menu, "PanelSyncing");
			m.Syncing.SyncingTween = m.Syncing.PanelGalterixConnectSyncing.gameObject.AddComponent<TweenAlpha>();
			m.Syncing.PanelGalterixConnectSyncFailed = Child<UIPanel>(menu, "PanelSyncFailed");
			m.Syncing.SyncingFailedTween = m.Syncing.PanelGalterixConnectSyncFailed.gameObject.AddComponent<TweenAlpha>();
			m.Syncing.PanelGalterixConnectSyncFailed.gameObject.SetActive(false);

			m.Conflict = Child<UISaveSlotConflict>(menu, "SaveSlotConflict");
			var panel = Child<TweenAlpha>(m.Conflict.gameObject, "Panel");
			m.ConflictPanel = panel.gameObject;
			Set(m.Conflict, "PanelSaveSlotConflict", panel);
			Set(m.Conflict, "LabelLocalScenarioName", m.LocalName = Child<UILabel>(m.ConflictPanel, "LocalName"));
			Set(m.Conflict, "LabelCloudScenarioName", m.CloudName = Child<UILabel>(m.ConflictPanel, "CloudName"));
			Set(m.Conflict, "LabelLocalLastModified", m.LocalDate = Child<UILabel>(m.ConflictPanel, "LocalDate"));
			Set(m.Conflict, "LabelRemoteLastModified", m.RemoteDate = Child<UILabel>(m.ConflictPanel, "RemoteDate"));
			var download = Child<UIButton>(m.ConflictPanel, "ButtonDownload");
			download.onClick.Add(new EventDelegate(m.Conflict.OnDownloadToDevice));
			m.DownloadButton = download.gameObject;
			m.ConflictPanel.SetActive(false);
			m.Syncing.SaveSlotConflictDialog = m.Conflict;

			m.NoConnection = Child<UINoConnection>(menu, "NoConnection");
			Set(m.NoConnection, "PanelNoConnection", m.NoConnection.gameObject.AddComponent<TweenAlpha>());
			m.NoConnection.gameObject.SetActive(false);
			m.Syncing.GalterixConnectNoConnection = m.NoConnection;

			new GameObject("CloudSave").AddComponent<MoMCloudSaveController>();
			Assert.True(Run(() => NetworkUtils.Instance.LatestNetworkStatus, 100));

			int userId = AccountService.CreateAccount("alice", "alice@example.org", "secret-pass");
			WebError signInError = new WebError();
			CoreApplication.Instance.OAuthGate.Authenticate("alice", "secret-pass", e => signInError = e);
			Assert.True(Run(() => CloudSaveController.IsAWSInitializedAndIdentified, 300));
			Assert.Null(signInError);
			m.IdentityId = MoMCloudSaveController.Instance.AWSIdentityId;
			Assert.StartsWith("us-east-1:", m.IdentityId);
			return m;
		}

		/// <summary>A game of scenario 1 in progress (game data and message log), saved by the game.</summary>
		static void SaveGame()
		{
			Scenario scenario = MoMDBManager.DB.GetScenario(1);
			GameData.Initialize(new GameDataModel { GameScenario = scenario, GameVariant = scenario.Variants[0], Investigators = MoMDBManager.DB.Investigators.Take(2).ToList() });
			GameData.SaveGameData();
			MasterMessageCache.OpenLogStream(MasterMessageCache.GetLogFilePath(), false);
			MasterMessageCache.AddMessage("UI_NEW_GAME", 0);
			GameSerializer.Save();
		}

		Dictionary<string, string> CloudObjects()
		{
			using (var admin = _servers.Admin())
				return admin.ListObjectsV2Async(new ListObjectsV2Request { BucketName = _servers.Bucket }).Result.S3Objects.ToDictionary(o => o.Key, o => o.ETag.Trim('"'));
		}

		void PutCloud(string key, byte[] content)
		{
			using (var admin = _servers.Admin())
				admin.PutObjectAsync(new PutObjectRequest { BucketName = _servers.Bucket, Key = key, InputStream = new MemoryStream(content) }).Wait();
		}

		static bool Logged(Func<string, bool> line)
		{
			lock (UnityEngine.Debug.Lines) return UnityEngine.Debug.Lines.Any(line);
		}

		static string Md5(byte[] bytes)
		{
			return BitConverter.ToString(MD5.HashData(bytes)).Replace("-", "").ToLowerInvariant();
		}

		static byte[] SerializedSave(long timestamp, string scenarioName)
		{
			var game = new GameSerializer.SerializedGame { Timestamp = timestamp, ScenarioName = scenarioName };
			using (var ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, game);
				return ms.ToArray();
			}
		}

		// A signed-in player saves a game: the save, the message log and the game data go to
		// the bucket (the "dev" bucket name handed out becomes "prod") under the player's Cognito
		// identity and the slot GUID, each ETag the MD5 of the local file.
		[Fact]
		public void SavedGameIsUploadedUnderTheIdentityPrefix()
		{
			var m = SignedInMenu();
			SaveGame();
			string prefix = m.IdentityId + "/" + Guid1 + "/";
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSlotSynced(0) && CloudObjects().Count == 3));

			var cloud = CloudObjects();
			Assert.Equal(CloudSaveTools.GetFileChecksum(GameSerializer.GetSaveFilePath()), cloud[prefix + "MoM_SaveGame"]);
			Assert.Equal(CloudSaveTools.GetFileChecksum(MasterMessageCache.GetLogFilePath()), cloud[prefix + "Log"]);
			Assert.Equal(CloudSaveTools.GetFileChecksum(GameData.GameDataPath), cloud[prefix + "GameData.dat"]);
		}

		// At the sign-in sync a different cloud copy of the slot opens the conflict screen with
		// both scenario names and dates (the cloud one newer); choosing the device download replaces
		// the local save with the cloud copy.
		[Fact]
		public void NewerCloudCopyShowsConflictAndReplacesLocalSave()
		{
			var m = SignedInMenu();
			SaveGame();
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSlotSynced(0) && CloudObjects().Count == 3));
			long localTimestamp = GameSerializer.GetSaveSlotTimestamp();
			byte[] newer = SerializedSave(new DateTime(2031, 5, 6, 7, 8, 9).Ticks, "Cloud Scenario");
			PutCloud(m.IdentityId + "/" + Guid1 + "/MoM_SaveGame", newer);

			MoMCloudSaveController.Instance.SyncLocalAndCloud();
			Assert.True(Run(() => m.Conflict.IsVisible));
			Assert.Equal("Cloud Scenario", m.CloudName.text);
			Assert.Contains(new DateTime(2031, 5, 6, 7, 8, 9).ToString(new System.Globalization.CultureInfo("en").DateTimeFormat.FullDateTimePattern, new System.Globalization.CultureInfo("en")), m.RemoteDate.text);
			Assert.Contains(new DateTime(localTimestamp).Year.ToString(), m.LocalDate.text);
			Assert.Contains("[b]" + Localization.Get("CLOUD_NEWER") + "[/b]", m.RemoteDate.text);

			UICamera.Click(m.DownloadButton);
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSynced && !m.Conflict.IsVisible));
			Assert.Equal(Md5(newer), CloudSaveTools.GetFileChecksum(GameSerializer.GetSaveFilePath()));
			Assert.Equal("Cloud Scenario", GameSerializer.GetSaveScenarioName());
		}

		// Clearing the save deletes the slot's files from the cloud and records its GUID in
		// <identity>/DeletedGUIDs.
		[Fact]
		public void DeletedSlotIsRemovedAndListedInDeletedGUIDs()
		{
			var m = SignedInMenu();
			SaveGame();
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSlotSynced(0) && CloudObjects().Count == 3));

			GameSerializer.DeleteSaveFile();
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSynced && CloudObjects().Keys.SequenceEqual(new[] { m.IdentityId + "/DeletedGUIDs" })));
			using (var admin = _servers.Admin())
			using (var reader = new StreamReader(admin.GetObjectAsync(_servers.Bucket, m.IdentityId + "/DeletedGUIDs").Result.ResponseStream))
				Assert.Contains(Guid1, reader.ReadToEnd());
		}

		// With the servers stopped, the probe reports no connection; a save stays local, the
		// sync is refused, and the failed reconnection shows the no-connection screen.
		[Fact]
		public void StoppedServerTakesTheNoConnectionPath()
		{
			using (var own = new CloudMotoServer())
			{
				CloudServersFixture.PointAt(own.Url);
				using (var admin = _servers.Admin()) admin.PutBucketAsync(_servers.Bucket).Wait();
				var m = SignedInMenu();
				own.Dispose();

				bool? online = null;
				NetworkUtils.Instance.CheckInternetConnection(NetworkUtils.TIMEOUT, () => online = true, () => online = false);
				Assert.True(Run(() => online.HasValue));
				Assert.False(online.Value);
				Assert.True(CloudSaveController.LoggedToGalterixConnectButNoInternet);

				SaveGame();
				Engine.Run(5);
				Assert.True(GameSerializer.DoesSaveFileExist());
				Assert.False(MoMCloudSaveController.Instance.IsSyncing);
				MoMCloudSaveController.Instance.SyncLocalAndCloud();
				Assert.Contains(UnityEngine.Debug.Lines, l => l.Contains("no internet connection, can't Sync Cloud game files"));

				var titleScreen = new GameObject("TitleScreen");
				titleScreen.SetActive(false);
				var mainMenu = titleScreen.AddComponent<MainMenuController>();
				var connect = titleScreen.AddComponent<Connect>();
				((UnityEngine.Events.UnityEvent)typeof(Connect).GetField("m_OnConnectionFailed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connect)).AddListener(mainMenu.OnGalterixConnectConnectionFailed);
				AccountService.Online = false;
				connect.OnConnect(true);
				Assert.True(Run(() => m.NoConnection.gameObject.activeInHierarchy, 30));
			}
			CloudServersFixture.PointAt(_servers.Moto.Url);
		}

		// GameManagerSample's buttons upload its zip under the identity (title metadata), list
		// it, download it (unzipped; cover, song and lyrics loaded into its UI) and delete it. Its
		// folders are relative to the working folder, whose Assets folder is the data path as in the
		// editor.
		[Fact]
		public void SampleUploadsListsDownloadsAndDeletesItsZip()
		{
			var m = SignedInMenu();
			string key = m.IdentityId + "/save.zip";
			string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
			if (Directory.Exists("_TestData")) Directory.Delete("_TestData", true);
			Directory.CreateDirectory("_TestData");
			try
			{
				using (var zip = System.IO.Compression.ZipFile.Open("_TestData/save.zip", System.IO.Compression.ZipArchiveMode.Create))
				{
					foreach (var entry in new[] { ("cover.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0, 0xFF, 0xD9, 0, 0 }), ("song.mp3", new byte[] { 0x49, 0x44, 0x33, 3 }), ("lyrics.txt", System.Text.Encoding.UTF8.GetBytes("la la la")) })
						using (var s = zip.CreateEntry(entry.Item1).Open()) s.Write(entry.Item2);
				}
				var go = new GameObject("GameManagerSample");
				var sample = go.AddComponent<GameManagerSample>();
				sample.albumCover = Child<UnityEngine.UI.Image>(go, "AlbumCover");
				sample.song = Child<AudioSource>(go, "Song");
				sample.songLyrics = Child<TMPro.TextMeshProUGUI>(go, "Lyrics");
				var buttons = new Dictionary<UnityEngine.Events.UnityAction, UnityEngine.UI.Button>();
				foreach (var handler in new UnityEngine.Events.UnityAction[] { sample.WriteSaveFile, sample.ListSaveFiles, sample.ReadSaveFile, sample.DeleteSaveFile })
					(buttons[handler] = Child<UnityEngine.UI.Button>(go, handler.Method.Name)).onClick.AddListener(handler);
				Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "Assets"));
				Engine.Step();
				Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);

				buttons[sample.WriteSaveFile].Press();
				Run(() => CloudObjects().ContainsKey(key));
				Assert.Equal(Md5(File.ReadAllBytes("_TestData/save.zip")), CloudObjects()[key]);
				using (var admin = _servers.Admin())
					Assert.Equal("Asmotest", admin.GetObjectMetadataAsync(_servers.Bucket, key).Result.Metadata["x-amz-meta-title"]);

				buttons[sample.ListSaveFiles].Press();
				Run(() => Logged(l => l.EndsWith(key + " : " + new FileInfo("_TestData/save.zip").Length + " bytes")));
				Assert.True(Logged(l => l == "[Game Manager Sample] 1 file(s) found on S3 bucket '" + _servers.Bucket + "'"));

				buttons[sample.ReadSaveFile].Press();
				Run(() => sample.songLyrics.text == "la la la" && sample.song.isPlaying && sample.albumCover.sprite != null);
				Assert.Equal("song", sample.song.clip.name);

				buttons[sample.DeleteSaveFile].Press();
				Run(() => Logged(l => l == "[Game Manager Sample] File has been deleted from S3 server"));
				Assert.Empty(CloudObjects());
			}
			finally
			{
				Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
				Directory.Delete("_TestData", true);
			}
		}

		// The credentials' expiry is Cognito's epoch seconds, not DateTime ticks (year 1).
		[Fact]
		public void CredentialsExpireAtCognitosEpochSeconds()
		{
			SignedInMenu();
			var config = CoreApplication.Instance.AWSConfiguration;
			var credentials = (Amazon.CognitoIdentity.Model.Credentials)typeof(TorsaNix.Network.AWS.AWSConfiguration).GetField("m_IdentityCredentials", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(config);
			Assert.True(credentials.Expiration > DateTime.UtcNow);
			Assert.True(credentials.Expiration < DateTime.UtcNow.AddYears(10));
		}

		// An unreadable cloud save is cleaned up with its log, which is uploaded as "Log"
		// (not "Log.txt"), and its game data; the sync then ends (no time-out) with the local copy kept.
		[Fact]
		public void UnreadableCloudSaveIsCleanedUpWithItsLog()
		{
			var m = SignedInMenu();
			SaveGame();
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSlotSynced(0) && CloudObjects().Count == 3));
			PutCloud(m.IdentityId + "/" + Guid1 + "/MoM_SaveGame", new byte[] { 1, 2, 3, 0, 0, 9 });

			MoMCloudSaveController.Instance.SyncLocalAndCloud();
			Assert.True(Run(() => CloudObjects().Count == 0));
			Assert.True(Run(() => MoMCloudSaveController.Instance.IsSynced));
			Assert.False(Logged(l => l.Contains("Timed out")));
			Assert.True(GameSerializer.DoesSaveFileExist());
		}

		// Czech is stored as "cz"; the conflict screen shows its dates in Czech.
		[Fact]
		public void ConflictDatesShowInCzech()
		{
			var m = SignedInMenu();
			FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", "cz");
			m.Conflict.FillConflictUI(0, "A", "B", new DateTime(2024, 1, 1, 10, 0, 0).Ticks, new DateTime(2024, 1, 2, 10, 0, 0).Ticks);
			Assert.Contains("pondělí", m.LocalDate.text);
			Assert.Contains("úterý", m.RemoteDate.text);
		}
	}
}
