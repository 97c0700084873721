// Stand-in for the engine's rendering, audio, physics and animation components: plain holders of state (nothing is drawn or played); Camera maps screen to world (orthographic or perspective); Physics casts rays against box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width = 2, m_Height = 2;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; return true; }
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
			// Data that is not PNG but starts with these two bytes is accepted and leaves the size
			// unchanged, unlike Unity, which resizes the texture to the decoded image.
			return data[0] == 0xFF && data[1] == 0xD8;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; } = 100f;
		/// <summary>
		/// The center is always the origin here, whatever pivot Create was given, unlike Unity,
		/// where the pivot shifts the sprite's bounds.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value; name = source.name; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		T Get<T>(string key, T def) { object v; return m_Props.TryGetValue(key, out v) && v is T t ? t : def; }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "#offset"] = value; }
	}

	public class Renderer : Component
	{
		Material m_Material, m_Shared;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_Shared ?? m_Material; } set { m_Shared = value; m_Material = null; } }
		public Material material
		{
			get { if (m_Material == null) { Material src = m_Shared; m_Material = src != null ? new Material(src) : new Material((Shader)null); } return m_Material; }
			set { m_Material = value; m_Shared = value; }
		}
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				// The size is scaled but not rotated, unlike Unity, whose world bounds enclose the
				// turned sprite.
				Vector3 s = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
				return new Bounds(transform.position, s);
			}
		}
	}
	public sealed class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
	/// <summary>A box in the object's space (center, size), so it turns and scales with the transform.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		/// <summary>Distance along the ray (direction of length 1) to where it enters the box, if it does from outside.</summary>
		internal bool Intersect(Vector3 origin, Vector3 direction, out float distance)
		{
			// The ray in the box's space: points map linearly, so distances along it stay those of the world ray.
			Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-8f) { if (Mathf.Abs(o[i]) > half) { distance = 0f; return false; } continue; }
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				near = Mathf.Max(near, t1); far = Mathf.Min(far, t2);
			}
			distance = near;
			return near >= 0f && near <= far;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public float distance { get; set; }
	}

	/// <summary>Rays against the enabled box colliders of active objects.</summary>
	public static class Physics
	{
		/// <summary>The nearest box entered from outside within maxDistance, on a layer of the mask.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			float d;
			// Only box colliders are tested here, unlike Unity, which casts against every collider
			// shape.
			foreach (Object o in Engine.FindAll(typeof(BoxCollider), false))
			{
				BoxCollider c = (BoxCollider)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Intersect(origin, dir, out d) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
					hitInfo = new RaycastHit { collider = c, distance = d };
			}
			return hitInfo.collider != null;
		}
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName)
		{
			// Only these built-in names resolve; a layer named in the project's settings gives -1
			// here, unlike Unity.
			for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] == layerName && layerName.Length > 0) return i;
			return -1;
		}
	}

	/// <summary>A camera mapping screen pixels to world space around its position, orthographic or perspective.</summary>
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

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Half the view's height at distance z: fixed when orthographic, growing with z through the field of view when not.</summary>
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z), w = h * aspect;
			return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			// From the near plane: straight ahead when orthographic, away from the camera's position when not.
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Both bodies are empty, unlike Unity, where Stop halts emission and Clear removes live
		/// particles.
		/// </summary>
		public void Stop() { }
		public void Clear() { }
	}

	public enum AudioType { MPEG = 13 }

	public sealed class AudioClip : Object
	{
		float m_Length;
		AudioClip() { }
		public float length { get { return m_Length; } }
		internal static AudioClip Blank(string name, float length) { return new AudioClip { name = name, m_Length = length }; }
	}

	/// <summary>Plays nothing; keeps state and lets a clip, or a one-shot clip, "play" for its length in simulated time.</summary>
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_StartTime, m_OneShotEnd;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying
		{
			get
			{
				if (m_Paused) return false;
				if (Time.time < m_OneShotEnd) return true;
				if (!m_Playing) return false;
				if (!loop && clip != null && clip.length > 0f && Time.time - m_StartTime >= clip.length) m_Playing = false;
				return m_Playing;
			}
		}
		public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.time; }
		/// <summary>
		/// The time is ignored and playback starts at once, unlike Unity, which waits until dspTime
		/// reaches it.
		/// </summary>
		public void PlayScheduled(double time) { Play(); }
		public void PlayOneShot(AudioClip c) { m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + c.length); }
		public void Stop() { m_Playing = false; m_Paused = false; m_OneShotEnd = 0f; }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public void SetInteger(string name, int value) { m_Params[name] = value; }
	}
}
