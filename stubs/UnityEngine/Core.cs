// Stand-in for the engine's core services (Time, Debug, Application, PlayerPrefs, Input, Screen, settings): simulated time, host-set input, file-backed prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_Real, s_Delta, s_UnscaledDelta;
		static int s_Frame;
		public static float timeScale { get; set; } = 1f;
		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float realtimeSinceStartup { get { return s_Real; } }
		public static int frameCount { get { return s_Frame; } }

		internal static void Advance(float dt)
		{
			s_Frame++;
			s_UnscaledDelta = dt;
			s_Delta = dt * timeScale;
			s_Time += s_Delta;
			// Real time moves by the simulated step, not the wall clock, unlike Unity, where
			// realtimeSinceStartup reads the system timer.
			s_Real += dt;
		}
		internal static void ResetState() { s_Time = s_Real = s_Delta = s_UnscaledDelta = 0f; s_Frame = 0; timeScale = 1f; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum StackTraceLogType { ScriptOnly = 1, Full = 2 }

	public static class Debug
	{
		/// <summary>Every line logged, for hosts and tests to read.</summary>
		public static readonly List<string> Lines = new List<string>();

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type == LogType.Log ? text : type + ": " + text;
			lock (Lines) Lines.Add(line);
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Console.Error.WriteLine(line);
			else Console.Out.WriteLine(line);
		}
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), context); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), context); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args), context); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		/// <summary>Every URL passed to OpenURL (nothing is opened).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		internal static bool s_Quit;
		static readonly Dictionary<LogType, StackTraceLogType> s_StackTrace = new Dictionary<LogType, StackTraceLogType>();
		static string s_TempPersistent;

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
				{
					if (s_TempPersistent == null) s_TempPersistent = Path.Combine(Path.GetTempPath(), "unity-persistent");
					p = s_TempPersistent;
				}
				Directory.CreateDirectory(p);
				return p.Replace('\\', '/');
			}
		}
		public static string streamingAssetsPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
				return p.Replace('\\', '/');
			}
		}
		public static string dataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = AppContext.BaseDirectory.TrimEnd('/', '\\');
				return p.Replace('\\', '/');
			}
		}

		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Runs Engine.Quit (OnApplicationQuit, then saving prefs) once, with s_Quit blocking
		/// repeats, but does not end the process, unlike Unity's player, which shuts down.
		/// </summary>
		public static void Quit()
		{
			if (s_Quit) return;
			s_Quit = true;
			Engine.Quit();
		}

		public static StackTraceLogType GetStackTraceLogType(LogType t) { StackTraceLogType v; return s_StackTrace.TryGetValue(t, out v) ? v : StackTraceLogType.ScriptOnly; }
		public static void SetStackTraceLogType(LogType t, StackTraceLogType v) { s_StackTrace[t] = v; }

		/// <summary>
		/// Settable here and fixed at LAN until set; Unity's internetReachability is read-only and
		/// reflects the device's network.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Fixed to true; Unity reports false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Settable here, defaulting to LinuxPlayer; Unity's Application.platform is read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
	}

	/// <summary>Preferences kept in a text file (prefs.json) under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = new Dictionary<string, object>();
					s_LoadedFrom = path;
					if (File.Exists(path))
					{
						try
						{
							Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path));
							foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> kv in o)
							{
								Newtonsoft.Json.Linq.JToken v = kv.Value;
								if (v.Type == Newtonsoft.Json.Linq.JTokenType.Integer) s_Values[kv.Key] = (int)(long)v;
								else if (v.Type == Newtonsoft.Json.Linq.JTokenType.Float) s_Values[kv.Key] = (float)(double)v;
								else s_Values[kv.Key] = (string)v;
							}
						}
						catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
					}
				}
				return s_Values;
			}
		}

		internal static void ResetCache() { s_Values = null; s_LoadedFrom = null; }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save()
		{
			Newtonsoft.Json.Linq.JObject o = new Newtonsoft.Json.Linq.JObject();
			foreach (KeyValuePair<string, object> kv in Values) o[kv.Key] = Newtonsoft.Json.Linq.JToken.FromObject(kv.Value);
			File.WriteAllText(FilePath, o.ToString());
		}
	}

	public enum TouchPhase { Began = 0, Ended = 3 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input state set by the host (SetKey, SetMouseButton, SetMousePosition, SetTouches).</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_DownPending = new HashSet<KeyCode>(), s_UpPending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static Vector3 s_Mouse;
		static readonly List<Touch> s_Touches = new List<Touch>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// ---- host side
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (s_Held.Add(key)) s_DownPending.Add(key); }
			else if (s_Held.Remove(key)) s_UpPending.Add(key);
		}
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetMousePosition(Vector3 position) { s_Mouse = position; }

		internal static void BeginFrame()
		{
			s_Down.Clear(); s_Up.Clear();
			s_Down.UnionWith(s_DownPending); s_Up.UnionWith(s_UpPending);
			s_DownPending.Clear(); s_UpPending.Clear();
		}
		internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
		internal static void ResetState() { s_Held.Clear(); s_DownPending.Clear(); s_UpPending.Clear(); s_Down.Clear(); s_Up.Clear(); s_Touches.Clear(); s_Mouse = Vector3.zero; }
	}

	public enum KeyCode
	{
		Tab = 9, Return = 13, Space = 32,
		BackQuote = 96,
		A = 97, D = 100, S = 115, W = 119, X = 120, Z = 122,
		KeypadEnter = 271,
		RightShift = 303, LeftShift = 304,
		Mouse0 = 323
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public enum FullScreenMode { FullScreenWindow = 1, Windowed = 3 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		static int s_Width = 1920, s_Height = 1080;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static bool fullScreen { get; set; }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>The display's (desktop's) size, which SetResolution of the window does not change.</summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
		/// <summary>
		/// A fixed list of three modes; Unity returns the modes the monitor supports.
		/// </summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}
		/// <summary>
		/// The new size shows in width and height at once; Unity applies a resolution change when
		/// the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
	}

	public static class QualitySettings
	{
		public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
		public static int vSyncCount { get; set; } = 1;
		/// <summary>
		/// Empty body, so the level never changes, while Unity switches to the quality level at
		/// that index.
		/// </summary>
		public static void SetQualityLevel(int index) { }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// A plain string held in memory; Unity reads and writes the system clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Taken from UNITY_DEVICE_ID or the machine name; Unity derives a platform-specific
		/// identifier.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (string.IsNullOrEmpty(id)) id = Environment.MachineName + "-device";
				return id;
			}
		}
	}
}
