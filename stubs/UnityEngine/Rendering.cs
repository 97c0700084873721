// Stand-in for the engine's rendering, audio, physics and animation components: plain holders of state (nothing is drawn or played); Camera maps screen to world orthographically.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public class Texture : Object
	{
		protected int m_Width = 2, m_Height = 2;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color32[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = new Color32(255, 255, 255, 255); return t; } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
		public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
		public Color[] GetPixels() { Color[] r = new Color[m_Pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i]; return r; }
		public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color32[width * height]; return true; }
		/// <summary>Reads the size of PNG data; pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				Resize(w, h);
				return true;
			}
			return data[0] == 0xFF && data[1] == 0xD8;
		}
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit); }
	}

	public sealed class Shader : Object
	{
		Shader() { }
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value; name = source.name; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public int renderQueue { get; set; } = 2000;
		T Get<T>(string key, T def) { object v; return m_Props.TryGetValue(key, out v) && v is T t ? t : def; }
		public bool HasProperty(string name) { return m_Props.ContainsKey(name) || m_Props.ContainsKey(name + "#offset"); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "#offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "#offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_Props[name + "#scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "#scale", Vector2.one); }
		public void EnableKeyword(string k) { m_Props["#kw" + k] = true; }
		public void DisableKeyword(string k) { m_Props.Remove("#kw" + k); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
	}

	public class Renderer : Component
	{
		Material m_Material, m_Shared;
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return m_Shared ?? m_Material; } set { m_Shared = value; m_Material = null; } }
		public Material material
		{
			get { if (m_Material == null) { Material src = m_Shared; m_Material = src != null ? new Material(src) : new Material((Shader)null); } return m_Material; }
			set { m_Material = value; m_Shared = value; }
		}
		public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public SpriteDrawMode drawMode { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 s = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
				return new Bounds(transform.position, s);
			}
		}
	}
	public sealed class MeshRenderer : Renderer { }
	public sealed class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }
	public sealed class LineRenderer : Renderer { public int positionCount { get; set; } }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}
	public sealed class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } }
	public class Collider2D : Behaviour { }
	public sealed class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 offset { get; set; } }

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>There is no physics scene here: rays hit nothing.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] == layerName && layerName.Length > 0) return i;
			return -1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary>A camera mapping screen pixels to world space orthographically around its position.</summary>
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();
		public Camera() { s_All.Add(this); }

		public static Camera main
		{
			get
			{
				foreach (Camera c in s_All.ToArray())
				{
					if (IsNullOrDead(c)) { s_All.Remove(c); continue; }
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { s_All.RemoveAll(c => IsNullOrDead(c) || !c.isActiveAndEnabled); return s_All.ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = Color.black;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize, w = h * aspect;
			return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, 0f));
			return new Ray(o + transform.forward * nearClipPlane, transform.forward);
		}
	}

	public sealed class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f; }

	public class ParticleSystem : Component
	{
		bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }
		public int particleCount { get; private set; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; }
		public void Simulate(float t) { }
	}

	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	public sealed class AudioClip : Object
	{
		float m_Length;
		AudioClip() { }
		public float length { get { return m_Length; } }
		public int samples { get { return (int)(m_Length * frequency); } }
		public int channels { get; private set; } = 2;
		public int frequency { get; private set; } = 44100;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, channels = channels, frequency = frequency, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
		internal static AudioClip Blank(string name, float length) { return new AudioClip { name = name, m_Length = length }; }
		public bool LoadAudioData() { return true; }
	}

	/// <summary>Plays nothing; keeps state and lets a clip "play" for its length in simulated time.</summary>
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_StartTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { m_StartTime = Time.time - value; } }
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused) return false;
				if (!loop && clip != null && clip.length > 0f && Time.time - m_StartTime >= clip.length) m_Playing = false;
				return m_Playing;
			}
		}
		public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.time; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); m_StartTime += delay; }
		public void PlayScheduled(double time) { Play(); }
		public void SetScheduledEndTime(double time) { }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
		public static int outputSampleRate { get { return 44100; } }
	}

	public class RuntimeAnimatorController : Object { }

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public int GetInteger(string name) { object v; return m_Params.TryGetValue(name, out v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) && v is float f ? f : 0f; }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && v is bool b && b; }
		public void SetTrigger(string name) { m_Params[name] = true; }
		public void ResetTrigger(string name) { m_Params.Remove(name); }
		public void Play(string stateName) { m_Params["#state"] = stateName; }
		public void Play(string stateName, int layer) { Play(stateName); }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string name) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class Canvas : Behaviour { public int sortingOrder { get; set; } public float scaleFactor { get; set; } = 1f; }
}
