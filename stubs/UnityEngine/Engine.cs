// Stand-in for the engine's player loop (no Unity equivalent API): the host entry that runs frames, messages, coroutines, awaits resumed on the main thread, destruction and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame advances time by this fixed step, whatever the wall clock did; Unity measures
		/// each frame's real duration for deltaTime.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyPending = new List<Object>();
		static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<Action> s_EndOfFrameActions = new List<Action>();
		static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();

		internal static string s_ActiveScene = "";
		internal static string s_BuildingScene;
		internal static readonly List<string> s_LoadedScenes = new List<string>();
		static bool s_InFrame;

		/// <summary>The main thread's synchronization context, as the engine's: an await begun in a frame resumes on the main thread in a later frame's update.</summary>
		sealed class MainThreadContext : System.Threading.SynchronizationContext
		{
			internal readonly System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<System.Threading.SendOrPostCallback, object>> Posted = new System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<System.Threading.SendOrPostCallback, object>>();
			public override void Post(System.Threading.SendOrPostCallback d, object state) { Posted.Enqueue(new KeyValuePair<System.Threading.SendOrPostCallback, object>(d, state)); }
			public override System.Threading.SynchronizationContext CreateCopy() { return this; }
		}
		static readonly MainThreadContext s_Context = new MainThreadContext();

		/// <summary>True while a frame is being run.</summary>
		public static bool InFrame { get { return s_InFrame; } }
		internal static string CurrentSceneForNewObjects { get { return s_BuildingScene ?? s_ActiveScene; } }

		// ------------------------------------------------------------ host API
		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			if (condition()) return true;
			for (int i = 0; i < maxFrames; i++)
			{
				Step();
				if (condition()) return true;
			}
			return false;
		}

		public static void Step()
		{
			if (s_InFrame) throw new InvalidOperationException("Engine.Step called from inside a frame");
			s_InFrame = true;
			System.Threading.SynchronizationContext previousContext = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
			try
			{
				ProcessDestroys();
				Time.Advance(FrameTime);
				Input.BeginFrame();
				// Start for every behaviour that has not started yet
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
					if (!b.m_Started && b.isActiveAndEnabled) CallStart(b);
				// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times
				// per frame to keep a fixed timestep.
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
					if (b.m_Started && b.isActiveAndEnabled) CallMessage(b, "FixedUpdate");
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
					if (b.m_Started && b.isActiveAndEnabled) CallMessage(b, "Update");
				for (int n = s_Context.Posted.Count; n > 0 && s_Context.Posted.TryDequeue(out var posted); n--) Guard(() => posted.Key(posted.Value));
				RunCoroutines(false);
				TickOperations();
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
					if (b.m_Started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
				RunCoroutines(true);
				foreach (Action a in s_EndOfFrameActions.ToArray()) { s_EndOfFrameActions.Remove(a); Guard(a); }
				ProcessDestroys();
				SceneManagement.SceneManager.ProcessPending();
			}
			finally
			{
				Input.EndFrame();
				s_InFrame = false;
				System.Threading.SynchronizationContext.SetSynchronizationContext(previousContext);
			}
		}

		/// <summary>Destroys everything, forgets scenes, coroutines and time (for tests).</summary>
		public static void Reset()
		{
			// OnDisable/OnDestroy may create objects while everything goes (a singleton reached again): those go too.
			for (int pass = 0; pass < 8 && s_Objects.Exists(go => go.m_Transform.m_Parent == null); pass++)
				foreach (GameObject go in s_Objects.ToArray()) if (go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear();
			s_DestroyPending.Clear(); s_Operations.Clear(); s_EndOfFrameActions.Clear();
			while (s_Context.Posted.TryDequeue(out _)) { }
			s_Scenes.Clear(); s_LoadedScenes.Clear(); s_ActiveScene = ""; s_BuildingScene = null;
			SceneManagement.SceneManager.ResetState();
			Time.ResetState();
			Random.InitState(0);
			Input.ResetState();
			PlayerPrefs.ResetCache();
			Resources.ClearCache();
			AssetBundle.UnloadAllAssetBundles(true);
			lock (Debug.Lines) Debug.Lines.Clear();
			Application.OpenedURLs.Clear();
			Application.s_Quit = false;
			s_InFrame = false;
		}

		/// <summary>Calls OnApplicationQuit on every live behaviour, then writes PlayerPrefs to disk (as the engine does on quit).</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (!b.m_Destroyed) CallMessage(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ------------------------------------------------------------ registry
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void Unregister(GameObject go) { s_Objects.Remove(go); go.m_DontDestroy = true; go.m_Scene = null; }
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in AllGameObjects()) if (includeInactive || go.activeInHierarchy) yield return go;
				yield break;
			}
			foreach (GameObject go in AllGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[0]) continue;
				if (rooted && go.m_Transform.m_Parent != null) continue;
				if (parts.Length == 1) return go;
				Transform t = go.m_Transform.Find(parts[1]);
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}

		// ------------------------------------------------------------ lifecycle
		internal static void OnComponentAdded(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (b is MonoBehaviour mb) s_Behaviours.Add(mb);
			if (c.m_GameObject.activeInHierarchy) Activate(b);
		}

		static void Activate(Behaviour b)
		{
			if (b.m_Destroyed) return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				CallMessage(b, "Awake");
			}
			if (!b.m_Destroyed && b.m_Enabled && !b.m_EnabledCalled && b.m_GameObject.activeInHierarchy)
			{
				b.m_EnabledCalled = true;
				CallMessage(b, "OnEnable");
			}
		}

		static void Deactivate(Behaviour b)
		{
			if (b.m_EnabledCalled)
			{
				b.m_EnabledCalled = false;
				CallMessage(b, "OnDisable");
			}
		}

		internal static void OnBehaviourEnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled) Activate(b); else Deactivate(b);
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
		{
			List<Behaviour> list = new List<Behaviour>();
			CollectBehaviours(go, list);
			foreach (Behaviour b in list)
			{
				if (b.m_Destroyed) continue;
				if (nowActive) { if (b.m_GameObject.activeInHierarchy) Activate(b); }
				else
				{
					Deactivate(b);
					if (b is MonoBehaviour mb) foreach (Coroutine c in mb.m_Coroutines.ToArray()) StopCoroutine(c);
				}
			}
		}

		// The object whose state changed, and its descendants that are active themselves.
		static void CollectBehaviours(GameObject go, List<Behaviour> list)
		{
			foreach (Component c in go.m_Components) if (c is Behaviour b) list.Add(b);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) if (t.m_GameObject.m_ActiveSelf) CollectBehaviours(t.m_GameObject, list);
		}

		static void CallStart(MonoBehaviour b)
		{
			b.m_Started = true;
			object r = CallMessage(b, "Start");
			if (r is IEnumerator e && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) StartCoroutine(b, e, "Start");
		}

		// ------------------------------------------------------------ destruction
		internal static void DestroyAtEndOfFrame(Object o) { if (!s_DestroyPending.Contains(o)) s_DestroyPending.Add(o); }

		static void ProcessDestroys()
		{
			while (s_DestroyPending.Count > 0)
			{
				Object o = s_DestroyPending[0];
				s_DestroyPending.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNullOrDead(o)) return;
			if (o is GameObject go)
			{
				bool active = go.activeInHierarchy;
				List<GameObject> all = new List<GameObject>();
				CollectTree(go, all);
				if (active) foreach (GameObject g in all) foreach (Component c in g.m_Components.ToArray()) if (c is Behaviour b) Deactivate(b);
				foreach (GameObject g in all) foreach (Component c in g.m_Components.ToArray()) if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) CallMessage(b, "OnDestroy");
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components) Kill(c);
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
			}
			else if (o is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("A Transform goes only with its GameObject: destroy the object, not its transform.");
					return;
				}
				if (comp is Behaviour b)
				{
					if (b.m_GameObject.activeInHierarchy) Deactivate(b);
					if (b.m_Awoken) CallMessage(b, "OnDestroy");
				}
				comp.m_GameObject.m_Components.Remove(comp);
				Kill(comp);
			}
			else
			{
				if (o is ScriptableObject) { CallMessage(o, "OnDisable"); CallMessage(o, "OnDestroy"); }
				o.m_Destroyed = true;
			}
		}

		static void CollectTree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectTree(t.m_GameObject, all);
		}

		static void Kill(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb)
			{
				foreach (Coroutine co in mb.m_Coroutines.ToArray()) StopCoroutine(co);
				s_Behaviours.Remove(mb);
			}
		}

		// ------------------------------------------------------------ cloning
		static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
		{
			if (Object.IsNullOrDead(original)) throw new ArgumentException("Instantiate was given no object to copy (null or destroyed).");
			if (original is GameObject go) return CloneGameObject(go, parent, position, rotation, worldStays);
			if (original is Component c)
			{
				GameObject copy = CloneGameObject(c.m_GameObject, parent, position, rotation, worldStays);
				int idx = c.m_GameObject.m_Components.IndexOf(c);
				return copy.m_Components[idx];
			}
			Object clone = original.ShallowClone();
			clone.NewIdentity();
			clone.name = original.name + "(Clone)";
			Dictionary<object, object> map = new Dictionary<object, object> { { original, clone } };
			FixFields(clone, map);
			return clone;
		}

		static GameObject CloneGameObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<Component> comps = new List<Component>();
			GameObject root = CopyTree(original, map, comps);
			root.name = original.name + "(Clone)";
			foreach (Component c in comps) FixFields(c, map);
			Transform t = root.m_Transform;
			if (parent != null)
			{
				t.m_Parent = parent; parent.m_Children.Add(t);
				root.m_Scene = parent.root.m_GameObject.m_Scene;
				if (worldStays && !position.HasValue)
				{
					Vector3 wp = original.m_Transform.position; Quaternion wr = original.m_Transform.rotation;
					t.position = wp; t.rotation = wr;
				}
			}
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			foreach (Component c in comps) if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
			if (root.activeInHierarchy) OnHierarchyActiveChanged(root, true);
			return root;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> comps)
		{
			GameObject dst = src.m_Transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			map[src] = dst;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag; dst.layer = src.layer;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
			if (st is RectTransform srt && dt is RectTransform drt)
			{
				drt.anchorMin = srt.anchorMin; drt.anchorMax = srt.anchorMax; drt.pivot = srt.pivot; drt.m_SizeDelta = srt.m_SizeDelta;
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				// Every field is copied, serialized or not, before FixFields remaps references
				// into the copy; Unity's Instantiate copies only serialized fields, so other
				// fields start from their initializers.
				Component copy = (Component)c.ShallowClone();
				copy.NewIdentity();
				copy.m_GameObject = dst;
				if (copy is Behaviour b) { b.m_Awoken = false; b.m_Started = false; b.m_EnabledCalled = false; }
				if (copy is MonoBehaviour mb) mb.m_Coroutines = new List<Coroutine>();
				dst.m_Components.Add(copy);
				map[c] = copy;
				comps.Add(copy);
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject cc = CopyTree(child.m_GameObject, map, comps);
				cc.m_Transform.m_Parent = dt;
				dt.m_Children.Add(cc.m_Transform);
			}
			return dst;
		}

		static void FixFields(object obj, Dictionary<object, object> map)
		{
			for (Type t = obj.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					try
					{
						object v = f.GetValue(obj);
						if (v == null || f.IsInitOnly) continue;
						object nv = CopyValue(v, map, 0);
						if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
					}
					catch (Exception) { }
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object || v is string || v is Delegate || depth > 4) return v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (v is Array arr)
			{
				Array na = (Array)arr.Clone();
				if (arr.Rank == 1) for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in src) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			bool framework = t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.") || t.Namespace.StartsWith("Microsoft."));
			if (!framework && !t.IsValueType && t.IsSerializable && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !(v is IDictionary))
			{
				object copy = Activator.CreateInstance(t, true);
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ------------------------------------------------------------ messages
		static MethodInfo FindMethod(Type type, string name, int argc, Type argType)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + argc + "|" + (argType != null ? argType.FullName : "");
			MethodInfo found;
			if (s_MethodCache.TryGetValue(key, out found)) return found;
			found = null;
			for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if (argc == 0 && ps.Length == 0) { found = mi; break; }
					if (argc == 1 && ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsAssignableFrom(argType))) { found = mi; break; }
					if (argc == 1 && ps.Length == 0 && found == null) found = mi;
					if (argc == 1 && ps.Length == 1 && ps[0].IsOptional && argType == null && found == null) found = mi;
				}
				if (found != null && found.GetParameters().Length == argc) break;
			}
			s_MethodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method by name (any visibility, no arguments). Returns what it returned.</summary>
		public static object CallMessage(Object target, string name)
		{
			MethodInfo mi = FindMethod(target.GetType(), name, 0, null);
			if (mi == null) return null;
			return InvokeMethod(target, mi, null);
		}

		static object InvokeMethod(object target, MethodInfo mi, object[] args)
		{
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}


		// ------------------------------------------------------------ coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c.m_Done) return;
			Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			c.m_Wait = null;
			if (c.m_Owner != null) c.m_Owner.m_Coroutines.Remove(c);
			s_Coroutines.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done && c.m_Stack.Count > 0)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.m_Done) return;
				if (!more) { c.m_Stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = cur;
				c.m_WaitFrame = Time.frameCount;
				if (cur is WaitForSeconds ws) c.m_WaitUntil = Time.time + ws.m_Seconds;
				return;
			}
			if (!c.m_Done) Finish(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.m_WaitFrame && s_InFrame;
			if (endOfFrame) return false;
			if (Time.frameCount <= c.m_WaitFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time + 1e-5f >= c.m_WaitUntil;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (w is Coroutine other) return other.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { Finish(c); continue; }
				if (!c.m_Owner.m_GameObject.activeInHierarchy) continue;
				if (Ready(c, endOfFrame)) Advance(c);
			}
		}

		// ------------------------------------------------------------ async operations
		internal static void AddOperation(AsyncOperation op) { if (!s_Operations.Contains(op)) s_Operations.Add(op); }

		static void TickOperations()
		{
			bool io = false;
			foreach (AsyncOperation op in s_Operations.ToArray())
			{
				bool done;
				try { done = op.Tick(); }
				catch (Exception e) { Debug.LogException(e); done = true; }
				if (done) { s_Operations.Remove(op); op.Complete(); }
				else if (op.m_RealIO) io = true;
			}
			if (io) System.Threading.Thread.Sleep(1);
		}

		internal static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		// ------------------------------------------------------------ scenes
		internal static void LoadSceneNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in AllGameObjects())
					if (go.m_Transform.m_Parent == null && !go.m_DontDestroy && !go.m_Destroyed) DestroyNow(go);
				s_LoadedScenes.Clear();
				s_ActiveScene = name;
			}
			if (!s_LoadedScenes.Contains(name)) s_LoadedScenes.Add(name);
			Action build;
			if (s_Scenes.TryGetValue(name, out build))
			{
				string prev = s_BuildingScene;
				s_BuildingScene = name;
				try { Guard(build); } finally { s_BuildingScene = prev; }
			}
		}

		internal static void UnloadSceneNow(string name)
		{
			foreach (GameObject go in AllGameObjects())
				if (go.m_Transform.m_Parent == null && go.m_Scene == name && !go.m_Destroyed) DestroyNow(go);
			s_LoadedScenes.Remove(name);
			if (s_ActiveScene == name) s_ActiveScene = s_LoadedScenes.Count > 0 ? s_LoadedScenes[0] : "";
		}
	}
}
