// Stand-in for the engine's asset loading (Resources, TextAsset, JsonUtility, AssetBundle, AssetBundleManifest): reads files from the output's Resources/ folder and bundle folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// Turns files on disk into engine assets, where Unity reads built resources and bundle
	/// archives: Resources.Load and AssetBundle.LoadAsset both find a file with AssetFiles.FindFile
	/// and build the asset with AssetFiles.Convert, and Resources caches the result by type and
	/// path. UnityJson fills ScriptableObjects from the JSON of their fields, and a bundle is a
	/// plain folder.
	/// </summary>
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;
		internal TextAsset(byte[] bytes, string name)
		{
			m_Bytes = bytes;
			this.name = name;
		}
		public string text
		{
			get
			{
				if (m_Text == null)
				{
					int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
				}
				return m_Text;
			}
		}
		public override string ToString() { return text; }
	}

	/// <summary>Shared file-to-asset conversion for Resources and AssetBundle.</summary>
	internal static class AssetFiles
	{
		internal static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };
		internal static readonly string[] AudioExtensions = { ".ogg", ".wav", ".mp3" };

		/// <summary>Finds the file for an asset given without extension (or with one) in a folder.</summary>
		internal static string FindFile(string folder, string assetPath, Type type)
		{
			if (!Directory.Exists(folder)) return null;
			string p = assetPath.Replace('\\', '/').TrimStart('/');
			string direct = Path.Combine(folder, p);
			List<string> candidates = new List<string>();
			if (File.Exists(direct)) return direct;
			string dir = Path.GetDirectoryName(direct);
			string stem = Path.GetFileName(direct);
			if (Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir))
					if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(f), stem, StringComparison.OrdinalIgnoreCase))
						candidates.Add(f);
			}
			if (candidates.Count == 0) return null;
			candidates.Sort(StringComparer.Ordinal);
			// prefer .json for ScriptableObjects, text files for TextAsset
			foreach (string c in candidates)
			{
				string ext = Path.GetExtension(c).ToLowerInvariant();
				if (typeof(ScriptableObject).IsAssignableFrom(type) && ext == ".json") return c;
				if (type == typeof(TextAsset) && Array.IndexOf(TextExtensions, ext) >= 0) return c;
			}
			return candidates[0];
		}

		/// <summary>Turns a file (may be null when nothing was found) into an asset of the type asked.</summary>
		internal static Object Convert(string file, string assetName, Type type)
		{
			if (type == null) type = typeof(Object);
			string name = Path.GetFileNameWithoutExtension(assetName);
			if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && file != null && IsText(file)))
			{
				if (file == null) return null;
				return new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (file == null || type.IsAbstract) return null;
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = Path.GetFileNameWithoutExtension(file);
				try { UnityJson.Populate(File.ReadAllText(file), so); }
				catch (Exception e) { Debug.LogError("Could not read " + file + ": " + e.Message); return null; }
				Engine.CallMessage(so, "Awake");
				Engine.CallMessage(so, "OnEnable");
				return so;
			}
			if (type == typeof(AssetBundleManifest)) return file == null ? null : AssetBundleManifest.FromFile(file);
			if (type == typeof(Sprite))
			{
				// A sprite is built on a 2x2 texture even when no file was found, where Unity's
				// Resources.Load gives null for a missing asset; textures, audio clips and
				// materials below do the same.
				Texture2D t = BlankTexture(file, name);
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			}
			if (typeof(Texture).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(Texture2D))) return BlankTexture(file, name);
			// Audio is always a blank clip from AudioClip.Blank, never the file's sound as Unity
			// would load it.
			if (type == typeof(AudioClip) || (type == typeof(Object) && file != null && Array.IndexOf(AudioExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)) return AudioClip.Blank(name, 1f);
			if (type == typeof(GameObject) || (type == typeof(Object) && file != null))
			{
				if (file == null) return null;
				// A prefab file gives an empty GameObject named after the asset, not the prefab's
				// contents as in Unity; RegisterPrefab puts real ones in the cache, which Load
				// checks first.
				GameObject go = new GameObject(name);
				Engine.Unregister(go);
				return go;
			}
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			if (type == typeof(Object) && file == null) return null;
			// Asking for a component type gives null here, while Unity's Resources.Load returns
			// that component of the loaded prefab.
			if (typeof(Component).IsAssignableFrom(type)) return null;
			return null;
		}

		static bool IsText(string file) { return Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0; }

		static Texture2D BlankTexture(string file, string name)
		{
			Texture2D t = new Texture2D(2, 2);
			t.name = name;
			if (file != null) { try { t.LoadImage(File.ReadAllBytes(file)); } catch (Exception) { } }
			return t;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>Folder read by Load: UNITY_RESOURCES_PATH or <output>/Resources.</summary>
		public static string RootFolder
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "Resources") : p;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && !Object.IsNullOrDead(cached)) return cached;
			string file = AssetFiles.FindFile(RootFolder, path, systemTypeInstance);
			Object o = AssetFiles.Convert(file, path, systemTypeInstance);
			if (o != null && !systemTypeInstance.IsInstanceOfType(o)) o = null;
			if (o != null) s_Cache[key] = o;
			return o;
		}
		/// <summary>Host hook, as RegisterScene for scenes: prefabs are not written, so the host gives the object a prefab at this path would hold (keep it under an inactive parent so it does not run).</summary>
		public static void RegisterPrefab(string path, GameObject prefab) { s_Cache[typeof(GameObject).FullName + "|" + path] = prefab; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(() => Load(path, typeof(T))); }
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
		}
		internal static void ClearCache() { s_Cache.Clear(); }
		/// <summary>
		/// Nothing is unloaded and the cache stays as it is, where Unity frees assets that nothing
		/// references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null); }
	}

	/// <summary>JSON on serialized fields (public fields and [SerializeField] private ones), as the engine's serializer sees them.</summary>
	internal static class UnityJson
	{
		internal class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> list = new List<MemberInfo>();
				HashSet<string> names = new HashSet<string>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (f.Name.Contains("<")) continue;
						if (names.Add(f.Name)) list.Add(f);
					}
				}
				if (typeof(ScriptableObject).IsAssignableFrom(objectType)) list.Add(typeof(Object).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic));
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true; p.Writable = true;
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
					c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				return c;
			}
			protected override JsonContract CreateContract(Type objectType)
			{
				JsonContract c = base.CreateContract(objectType);
				if (typeof(Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType))
					c.Converter = new AssetReferenceConverter();
				return c;
			}
		}

		/// <summary>Engine objects other than ScriptableObjects are written as their name and read as a Resources path.</summary>
		class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken t = JToken.Load(reader);
				if (t.Type == JTokenType.String) return Resources.Load((string)t, objectType);
				return null;
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				Object o = value as Object;
				if (Object.IsNullOrDead(o)) writer.WriteNull(); else writer.WriteValue(o.name);
			}
		}

		static JsonSerializerSettings s_Settings;
		internal static JsonSerializerSettings Settings
		{
			get
			{
				if (s_Settings == null)
					s_Settings = new JsonSerializerSettings
					{
						ContractResolver = new FieldResolver(),
						ObjectCreationHandling = ObjectCreationHandling.Replace,
						MissingMemberHandling = MissingMemberHandling.Ignore,
						ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
						ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
						NullValueHandling = NullValueHandling.Include,
					};
				return s_Settings;
			}
		}

		internal static void Populate(string json, object target) { JsonConvert.PopulateObject(json, target, Settings); }
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("JsonUtility.FromJson cannot make a " + typeof(T).Name + ": engine objects are not built from JSON.");
			object o = Activator.CreateInstance(typeof(T), true);
			UnityJson.Populate(json, o);
			return (T)o;
		}
	}

	/// <summary>A bundle is a folder of asset files; LoadAsset reads "&lt;folder&gt;/&lt;assetName&gt;".</summary>
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
		string m_Folder;
		AssetBundle() { }

		/// <summary>The folder this bundle reads.</summary>
		public string folder { get { return m_Folder; } }

		/// <summary>
		/// The path names a folder of asset files, not a bundle file as in Unity.
		/// </summary>
		public static AssetBundle LoadFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) { Debug.LogError("No asset bundle folder at " + path); return null; }
			string full = Path.GetFullPath(path);
			foreach (AssetBundle b in s_Loaded.ToArray())
				if (!IsNullOrDead(b) && b.m_Folder == full) { Debug.LogError("Asset bundle " + path + " is loaded already; unload it before loading it again."); return null; }
			AssetBundle ab = new AssetBundle { m_Folder = full, name = Path.GetFileName(full.TrimEnd('/', '\\')) };
			s_Loaded.Add(ab);
			return ab;
		}
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(() => LoadFromFile(path)); }
		public static AssetBundle[] GetAllLoadedAssetBundles() { s_Loaded.RemoveAll(b => IsNullOrDead(b)); return s_Loaded.ToArray(); }
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }

		public bool isStreamedSceneAssetBundle { get { return GetAllScenePaths().Length > 0; } }

		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed) return null;
			string file = AssetFiles.FindFile(m_Folder, name, type);
			if (file == null)
			{
				// asset names are often given as full project paths: try the bare file name
				string bare = Path.GetFileName(name.Replace('\\', '/'));
				if (bare != name) file = AssetFiles.FindFile(m_Folder, bare, type);
			}
			Object o = AssetFiles.Convert(file, name, type);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { AssetBundleRequest r = new AssetBundleRequest(() => LoadAsset(name, type)); m_Pending.Add(r); return r; }
		readonly List<AssetBundleRequest> m_Pending = new List<AssetBundleRequest>();

		/// <summary>Relative paths (lower case) of every file in the folder but scenes.</summary>
		/// <summary>Scenes are files named "&lt;Scene&gt;.unity" (contents unused: the scene is built by whoever registered its name).</summary>
		public string[] GetAllScenePaths()
		{
			List<string> l = new List<string>();
			if (m_Folder == null || !Directory.Exists(m_Folder)) return l.ToArray();
			foreach (string f in Directory.GetFiles(m_Folder, "*.unity", SearchOption.AllDirectories))
				l.Add("Assets/" + Path.GetRelativePath(m_Folder, f).Replace('\\', '/'));
			l.Sort(StringComparer.Ordinal);
			return l.ToArray();
		}
		/// <summary>
		/// unloadAllLoadedObjects is ignored: assets already loaded from the bundle stay alive,
		/// whereas Unity destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			// as Unity does, loads still pending on the bundle are completed first
			foreach (AssetBundleRequest r in m_Pending) r.Tick();
			m_Pending.Clear();
			s_Loaded.Remove(this);
			m_Destroyed = true;
		}
	}

	/// <summary>Read from a text file: a JSON array of bundle names, a JSON object {"AssetBundles":[...], "Dependencies":{name:[...]}}, or one name a line.</summary>
	public class AssetBundleManifest : Object
	{
		readonly List<string> m_Bundles = new List<string>();
		readonly Dictionary<string, string[]> m_Deps = new Dictionary<string, string[]>();
		AssetBundleManifest() { }

		internal static AssetBundleManifest FromFile(string file)
		{
			AssetBundleManifest m = new AssetBundleManifest { name = "AssetBundleManifest" };
			string text = File.ReadAllText(file).Trim();
			if (text.StartsWith("[") || text.StartsWith("{"))
			{
				JToken tok = JToken.Parse(text);
				JArray arr = tok as JArray ?? (tok["AssetBundles"] as JArray);
				if (arr != null) foreach (JToken t in arr) m.m_Bundles.Add((string)t);
				if (tok is JObject o && o["Dependencies"] is JObject deps)
					foreach (KeyValuePair<string, JToken> kv in deps) m.m_Deps[kv.Key] = kv.Value.ToObject<string[]>();
			}
			else
			{
				foreach (string line in text.Split('\n'))
				{
					string l = line.Trim();
					if (l.Length > 0 && !l.StartsWith("#")) m.m_Bundles.Add(l);
				}
			}
			return m;
		}

		public string[] GetAllAssetBundles() { return m_Bundles.ToArray(); }
	}
}
