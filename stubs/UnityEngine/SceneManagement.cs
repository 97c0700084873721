// Stand-in for UnityEngine.SceneManagement: scenes are built by whoever registered the name with Engine.RegisterScene; unknown scenes load empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name ?? ""; }
		public string name { get { return m_Name ?? ""; } }
		/// <summary>
		/// Scenes compare equal here by name alone. Unity compares a scene's handle, so two loaded
		/// copies of one scene are distinct there.
		/// </summary>
		public bool Equals(Scene o) { return name == o.name; }
		public override bool Equals(object o) { return o is Scene s && Equals(s); }
		public override int GetHashCode() { return name.GetHashCode(); }
	}

	public static class SceneManager
	{
		static readonly List<string> s_Pending = new List<string>();

		public static Scene GetActiveScene() { return new Scene(Engine.s_ActiveScene); }

		/// <summary>Loads at the end of the current frame, or at once when called between frames.</summary>
		public static void LoadScene(string sceneName)
		{
			if (Engine.InFrame) s_Pending.Add(sceneName);
			else Load(sceneName, LoadSceneMode.Single);
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return new AsyncOperation(() => Load(sceneName, mode));
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return new AsyncOperation(() => Unload(sceneName));
		}

		static void Load(string name, LoadSceneMode mode)
		{
			Engine.LoadSceneNow(name, mode == LoadSceneMode.Additive);
		}

		static void Unload(string name)
		{
			Engine.UnloadSceneNow(name);
		}

		internal static void ProcessPending()
		{
			while (s_Pending.Count > 0)
			{
				string name = s_Pending[0];
				s_Pending.RemoveAt(0);
				Load(name, LoadSceneMode.Single);
			}
		}

		internal static void ResetState() { s_Pending.Clear(); }
	}
}
