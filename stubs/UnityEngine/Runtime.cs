// Stands in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The stand-in's own host: runs frames, loads scenes and holds the state a test resets.
	public static class EngineHost
	{
		/// <summary>
		/// Every frame moves the clock by exactly this length, unlike Unity, whose frame length
		/// follows real time; a frame here takes real time only while WaitForRequests waits on HTTP
		/// tasks.
		/// </summary>
		public const float FrameLength = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static readonly HashSet<Task> pendingRequests = new HashSet<Task>();
		static string pendingScene;
		static string persistentDataPath, temporaryCachePath;

		// Raised at the end of the frame in which the game asked for a scene, after the old scene's
		// objects are destroyed: the host creates the new scene's objects in its handler.
		public static event Action<string> SceneLoadRequested;
		// An Animator parameter was set (animator, parameter name): a host standing in for the
		// animation controllers can answer with animator.Play(state).
		public static event Action<Animator, string> AnimatorParameterSet;
		internal static void AnimatorSet(Animator a, string name) { AnimatorParameterSet?.Invoke(a, name); }
		// Every Debug line: (level, message).
		public static event Action<string, string> Logged;

		public static string LoadedScene { get; set; } = "";
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool QuitRequested { get; private set; }
		public static int PlaceholderDepth { get; set; } = 3;
		// Seconds an Animator state takes to reach normalizedTime 1.
		public static float AnimationStateLength { get; set; } = 1f;
		// Layers past Unity's built-in ones, by name (LayerMask.NameToLayer).
		public static Dictionary<string, int> Layers { get; } = new Dictionary<string, int>();
		// Every URL the game opened (Application.OpenURL), in order.
		public static List<string> OpenedUrls { get; } = new List<string>();

		public static string PersistentDataPath
		{
			get { return Dir(ref persistentDataPath, "GAME_DATA_PATH", ".local/share/Game"); }
			set { persistentDataPath = value; }
		}
		public static string TemporaryCachePath
		{
			get { return Dir(ref temporaryCachePath, "GAME_CACHE_PATH", ".cache/Game"); }
			set { temporaryCachePath = value; }
		}
		static string Dir(ref string field, string env, string underHome)
		{
			if (string.IsNullOrEmpty(field))
			{
				field = Environment.GetEnvironmentVariable(env);
				if (string.IsNullOrEmpty(field))
					field = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), underHome);
			}
			System.IO.Directory.CreateDirectory(field);
			return field;
		}

		// Input the host or a test sets.
		public static Vector3 MousePosition { get; set; }
		public static Vector3 Acceleration { get; set; }
		public static int TouchCount { get; set; }
		static readonly HashSet<int> buttonsHeld = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		// Down/Up read true in the next frame after the button changes.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && buttonsHeld.Add(button)) buttonsDown.Add(button);
			if (!pressed && buttonsHeld.Remove(button)) buttonsUp.Add(button);
		}
		// The key reads as pressed down (Input.GetKeyDown) in the next frame.
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		internal static bool MouseButton(int b, int state) { return (state == 0 ? buttonsHeld : state == 1 ? buttonsDown : buttonsUp).Contains(b); }
		internal static bool KeyDown(KeyCode k) { return keysDown.Contains(k); }

		// One frame: Start, Update, coroutines and Invokes, LateUpdate, end-of-frame coroutines,
		// destruction, a requested scene load, then the clock moves on by 1/60 s.
		public static void Frame()
		{
			WaitForRequests();
			RunStarts();
			foreach (var mb in Active()) if (mb.started) Call(mb, "Update");
			RunTimers();
			Resume(false);
			foreach (var mb in Active()) if (mb.started) Call(mb, "LateUpdate");
			Resume(true);
			for (int i = delayedDestroy.Count - 1; i >= 0; i--)
				if (Time.Reached(delayedDestroy[i].Value)) { destroyQueue.Add(delayedDestroy[i].Key); delayedDestroy.RemoveAt(i); }
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0]; destroyQueue.RemoveAt(0);
				if (!o.destroyed) DestroyNow(o);
			}
			if (pendingScene != null) LoadScene();
			if (QuitRequested && !quitSent) { quitSent = true; foreach (var mb in behaviours.ToList()) if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationQuit"); }
			buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear();
			Time.Advance();
		}
		static bool quitSent;

		// Runs frames until the condition holds (true) or maxFrames pass (false).
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3600)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		// While HTTP requests are in flight a frame lasts up to its real length, so frames run by a
		// test give the network time.
		static void WaitForRequests()
		{
			Task[] tasks;
			lock (pendingRequests) { pendingRequests.RemoveWhere(t => t.IsCompleted); tasks = pendingRequests.ToArray(); }
			if (tasks.Length > 0) Task.WaitAny(tasks, (int)(FrameLength * 1000));
		}

		public static void Reset()
		{
			foreach (var g in objects.ToList()) if (!g.destroyed && g.transform.parentTr == null) Safe(() => DestroyNow(g));
			objects.Clear(); behaviours.Clear(); running.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
			lock (pendingRequests) pendingRequests.Clear();
			pendingScene = null; LoadedScene = "";
			SceneLoadRequested = null; Logged = null; AnimatorParameterSet = null; FindMissing = null;
			QuitRequested = false; quitSent = false;
			Platform = RuntimePlatform.LinuxPlayer;
			persistentDataPath = null; temporaryCachePath = null;
			MousePosition = Vector3.zero; Acceleration = Vector3.zero; TouchCount = 0;
			buttonsHeld.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear();
			Time.Reset(); PlayerPrefs.ResetCache(); Screen.Reset(); Application.targetFrameRate = -1; Random.Reset();
			Input.multiTouchEnabled = true; QualitySettings.vSyncCount = 1;
			Resources.Reset(); Layers.Clear(); OpenedUrls.Clear(); AnimationStateLength = 1f; PlaceholderDepth = 3;
			ResourcesPath = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
		}

		internal static void Log(string level, string message)
		{
			Console.WriteLine("[" + level + "] " + message);
			Logged?.Invoke(level, message);
		}

		// ---- objects ----
		internal static void Register(GameObject g) { objects.Add(g); }
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed).ToList(); }
		static IEnumerable<MonoBehaviour> Active()
		{
			return behaviours.ToList().Where(mb => !mb.destroyed && mb.enabledValue && mb.awoken && mb.go.activeInHierarchy);
		}

		internal static IEnumerable<GameObject> InTree(GameObject root, bool includeInactive)
		{
			if (root.destroyed || (!includeInactive && !root.activeInHierarchy)) yield break;
			yield return root;
			foreach (var c in root.transform.children.ToList())
				foreach (var g in InTree(c.go, includeInactive)) yield return g;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type)) return LiveObjects().Where(g => g.activeInHierarchy);
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		// Asked by GameObject.Find when no active object answers: the host may return what the
		// scene would hold (e.g. a Placeholder), or null.
		public static Func<string, GameObject> FindMissing { get; set; }

		internal static GameObject FindByPath(string path)
		{
			var g = FindLive(path);
			return g == null && FindMissing != null && !string.IsNullOrEmpty(path) ? FindMissing(path) : g;
		}

		static GameObject FindLive(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			bool fromRoot = path.StartsWith("/");
			var parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (var g in LiveObjects())
			{
				if (g.name != parts[0] || !g.activeInHierarchy || (fromRoot && g.transform.parentTr != null)) continue;
				if (parts.Length == 1) return g;
				var t = g.transform.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t != typeof(Transform);
		}

		// The type a placeholder answers with when asked for t: t, or the kind an abstract stand-in
		// names (PlaceholderHolds); null when neither can be added.
		internal static Type Answer(Type t)
		{
			var holds = (PlaceholderHolds)Attribute.GetCustomAttribute(t, typeof(PlaceholderHolds), false);
			if (holds != null) t = holds.type;
			return CanAdd(t) ? t : null;
		}

		internal static Component AddBlank(GameObject go, Type type, int depth = 0)
		{
			var c = AddComponent(go, type, true, depth);
			if (c != null) c.blank = true;
			return c;
		}

		// The live object of a game class that a scene or prefab holds (not a blank), or null.
		internal static Component Held(Type t)
		{
			return IsStandIn(t) ? null : FindObjects(t).OfType<Component>().FirstOrDefault(c => !c.blank);
		}

		internal static Component AddComponent(GameObject go, Type type, bool fill, int depth = 0)
		{
			if (go.destroyed) return null;
			if (type == typeof(Transform)) return go.transform;
			if (!CanAdd(type)) { Debug.LogError("AddComponent: " + type + " cannot be added"); return null; }
			// Only the first type a RequireComponent names is added here; Unity also adds the
			// second and third types it names.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null && CanAdd(rc.m_Type0)) AddComponent(go, rc.m_Type0, fill, depth);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null) behaviours.Add(mb);
			if (fill || go.placeholder) Fill(c, depth);
			if (mb != null && go.activeInHierarchy) Awaken(mb);
			return c;
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.awoken = true;
			Call(mb, "Awake");
			if (!mb.destroyed && mb.enabledValue && mb.go.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			foreach (var g in Subtree(go))
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed || g.destroyed) continue;
					if (active)
					{
						if (!g.activeInHierarchy) continue;
						if (!mb.awoken) Awaken(mb);
						else if (mb.enabledValue) Call(mb, "OnEnable");
					}
					else
					{
						if (mb.awoken && mb.enabledValue) Call(mb, "OnDisable");
						foreach (var co in mb.coroutines.ToList()) co.Stop();
					}
				}
		}

		// The objects whose activeInHierarchy follows go's: go and the children active in themselves.
		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.children.ToList())
				if (c.go.activeSelfValue)
					foreach (var g in Subtree(c.go)) yield return g;
		}

		static IEnumerable<GameObject> WholeTree(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.children.ToList())
				foreach (var g in WholeTree(c.go)) yield return g;
		}

		internal static void QueueDestroy(Object o) { if (!o.destroyPending) { o.destroyPending = true; destroyQueue.Add(o); } }
		internal static void ScheduleDestroy(Object o, float delay) { delayedDestroy.Add(new KeyValuePair<Object, double>(o, Time.timeD + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				var tree = WholeTree(g).ToList();
				foreach (var x in tree)
					foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
						if (mb.awoken && mb.enabledValue && x.activeInHierarchy && !mb.destroyed) Call(mb, "OnDisable");
				foreach (var x in tree)
					foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
						if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				g.transform.parentTr?.children.Remove(g.transform);
				g.transform.parentTr = null;
				foreach (var x in tree)
				{
					foreach (var c in x.components) Kill(c);
					x.destroyed = true;
					objects.Remove(x);
				}
			}
			else if (o is Transform t)
			{
				Debug.LogError("Destroying the Transform component is not permitted");
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabledValue && mb.go.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
				}
				Kill(c);
				c.go?.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				foreach (var co in mb.coroutines.ToList()) co.Stop();
				mb.timers.Clear();
				behaviours.Remove(mb);
			}
		}

		// ---- scenes ----
		internal static void RequestScene(string name) { pendingScene = name; }

		static void LoadScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (var g in objects.ToList())
				if (!g.destroyed && g.transform.parentTr == null && !g.keepOnLoad) DestroyNow(g);
			LoadedScene = name;
			Log("Log", "Scene: " + name);
			SceneLoadRequested?.Invoke(name);
			foreach (var mb in Active().ToList()) Call(mb, "OnLevelWasLoaded");
		}

		/// <summary>
		/// Only sets the flag: after OnApplicationQuit runs, frames go on running and objects stay
		/// alive, unlike Unity, which ends the player.
		/// </summary>
		internal static void Quit() { QuitRequested = true; }

		// The app sent to the background (true) or back (false): OnApplicationPause on the live behaviours.
		public static void Pause(bool paused) { foreach (var mb in Active()) Call(mb, "OnApplicationPause", paused); }

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			var key = (type, name, arg?.GetType());
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out var m)) return m;
				for (var t = type; t != null && m == null; t = t.BaseType)
				{
					var all = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToList();
					m = all.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
						?? all.FirstOrDefault(x => x.GetParameters().Length == 0)
						?? all.FirstOrDefault(x => x.GetParameters().Length == 1 && arg == null);
				}
				methodCache[key] = m;
				return m;
			}
		}

		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			var m = FindMethod(mb.GetType(), name, arg);
			if (m == null) return false;
			Invoke(mb, m, arg);
			return true;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				var ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				var r = m.Invoke(mb, args);
				if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
		}

		static void Safe(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }

		internal static bool Message(GameObject go, string name, object arg)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed) continue;
				var m = FindMethod(mb.GetType(), name, arg);
				if (m == null) continue;
				any = true;
				if (!mb.awoken) continue;
				Invoke(mb, m, arg);
			}
			return any;
		}

		// ---- Start, Invoke and coroutines ----
		static void RunStarts()
		{
			// Components added by a Start start in the same frame, up to a few rounds.
			bool again = true;
			for (int round = 0; again && round < 8; round++)
			{
				again = false;
				foreach (var mb in Active())
					if (!mb.started && !mb.destroyed && mb.enabledValue && mb.go.activeInHierarchy)
					{
						mb.started = true; again = true;
						Call(mb, "Start");
					}
			}
		}

		internal sealed class Timer { public MonoBehaviour owner; public string method; public double due; public float repeat; }

		internal static void AddTimer(MonoBehaviour mb, string method, float time, float repeat)
		{
			mb.timers.Add(new Timer { owner = mb, method = method, due = Time.timeD + time, repeat = repeat });
		}

		static void RunTimers()
		{
			foreach (var mb in behaviours.ToList())
			{
				if (mb.destroyed || mb.timers.Count == 0) continue;
				foreach (var t in mb.timers.ToList())
				{
					if (!Time.Reached(t.due) || !mb.timers.Contains(t)) continue;
					if (t.repeat > 0f) t.due += t.repeat; else mb.timers.Remove(t);
					if (!Call(mb, t.method)) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + t.method + " couldn't be called.");
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine, methodName = methodName };
			co.stack.Push(routine);
			mb.coroutines.Add(co);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co.done) return;
			co.done = true;
			co.owner?.coroutines.Remove(co);
			running.Remove(co);
			// A coroutine yielding this one goes on in the same frame.
			foreach (var w in running.ToList()) if (!w.done && w.waitFor == co) Step(w);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var co in running.ToList())
				if (!co.done && Ready(co, endOfFrame)) Step(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (w)
			{
				case null: return Time.frameCount > co.waitFrame;
				case WaitForSeconds s: return Time.Reached(co.waitUntil);
				case Coroutine c: return c.done;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation a: return a.isDone;
				default: return Time.frameCount > co.waitFrame;
			}
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.Stop(); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.Stop(); return; }
					continue;
				}
				var cur = top.Current;
				co.waitFor = null;
				co.waitFrame = Time.frameCount;
				switch (cur)
				{
					case WaitForSeconds s: co.waitFor = s; co.waitUntil = Time.timeD + s.seconds; return;
					case WaitForEndOfFrame e: co.waitFor = e; return;
					case Coroutine c: if (!c.done) { co.waitFor = c; return; } continue;
					case CustomYieldInstruction y: if (y.keepWaiting) { co.waitFor = y; return; } continue;
					case AsyncOperation a: co.waitFor = a; return;
					case IEnumerator nested: co.stack.Push(nested); continue;
					default: return;
				}
			}
		}

		// ---- placeholders ----
		// A blank stand-in for what a scene or prefab would hold: Find and GetComponent under it
		// answer with new blank placeholders of the asked name and type.
		public static GameObject Placeholder(string name, Transform parent = null)
		{
			var g = new GameObject(name) { placeholder = true };
			if (parent != null) g.transform.SetParent(parent, false);
			return g;
		}

		// Adds a component as a scene would hold it: its empty serialized fields get blank
		// placeholders before Awake and OnEnable run.
		public static T AddSceneComponent<T>(GameObject go) where T : Component { return (T)AddComponent(go, typeof(T), true); }
		public static Component AddSceneComponent(GameObject go, Type type) { return AddComponent(go, type, true); }

		// Fills the empty serialized fields of a component with blank placeholders.
		public static void FillPlaceholders(Component c) { Fill(c, 0); }

		static bool IsStandIn(Type t) { return t.Assembly == typeof(EngineHost).Assembly; }

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						yield return f;
		}

		static void Fill(Component c, int depth)
		{
			if (c.placeholderFilled || IsStandIn(c.GetType())) return;
			c.placeholderFilled = true;
			FillFields(c, c.transform, depth);
			(c as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		// A blank asset: serialized fields blank, then told it was loaded.
		internal static Object FillAsset(Object o)
		{
			if (o is ScriptableObject && !IsStandIn(o.GetType())) FillFields(o, null, 0);
			(o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return o;
		}

		static void FillFields(object target, Transform owner, int depth)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				// A field hidden from the inspector is never set there: the prefab leaves it empty.
				if (IsStandIn(f.DeclaringType) || f.IsDefined(typeof(HideInInspector), true)) continue;
				var old = f.GetValue(target);
				// An array the class sizes itself: the prefab would fill each empty element.
				if (old is Array a && a.Rank == 1 && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i, owner, depth), i);
				// Objects of [Serializable] classes that the class makes itself: the prefab fills their fields.
				if (old is Array s && s.Rank == 1 && IsSerializableClass(f.FieldType.GetElementType()) && depth < PlaceholderDepth)
					for (int i = 0; i < s.Length; i++)
						if (s.GetValue(i) != null) FillFields(s.GetValue(i), owner, depth + 1);
						else s.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i, owner, depth), i);
				if (old != null && IsSerializableClass(old.GetType()) && depth < PlaceholderDepth) FillFields(old, owner, depth + 1);
				if (old != null) continue;
				var v = Blank(f.FieldType, f.Name, owner, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		// Under a scene object a placeholder is its child; held by an asset, it is an asset too.
		static GameObject Ph(string name, Transform owner) { return owner == null ? AssetPlaceholder(name) : Placeholder(name, owner); }

		static object Blank(Type t, string name, Transform owner, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (depth >= PlaceholderDepth) return null;
				// A part that the object holds under the field's name (a row's icon) is the field's.
				var part = owner?.children.FirstOrDefault(c => c.go.name == name && !c.go.destroyed);
				if (t == typeof(GameObject)) return part != null ? part.go : Ph(name, owner);
				if (t == typeof(Transform)) return Ph(name, owner).transform;
				// A part's reference to a game class that an object above it holds is that object's
				// (an item's link to its screen), not a blank of its own.
				for (var p = owner?.parentTr; p != null && !IsStandIn(t); p = p.parentTr)
					foreach (var held in p.go.components)
						if (!held.destroyed && t.IsInstanceOfType(held)) return held;
				if (typeof(Component).IsAssignableFrom(t)) return CanAdd(t) ? AddBlank(Ph(name, owner), t, depth + 1) : null;
				return Resources.BlankAsset(t, name);
			}
			if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null && depth < PlaceholderDepth)
			{
				var o = Activator.CreateInstance(t);
				FillFields(o, owner, depth + 1);
				return o;
			}
			return null;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !IsStandIn(t) && t.Namespace?.StartsWith("System") != true
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		}

		// Assets that Resources.Load answers before looking in ResourcesPath (path without extension).
		public static Dictionary<string, Object> ResourceAssets { get; } = new Dictionary<string, Object>();
		// A folder standing for the game's Resources: text files (.txt .xml .json .bytes .csv) load as
		// TextAsset, .png/.jpg as Texture2D, .json asked as a ScriptableObject as that asset. Default: the
		// env var GAME_RESOURCES_PATH.
		public static string ResourcesPath { get; set; } = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");

		internal static Object LoadResource(string path, Type type)
		{
			if (ResourceAssets.TryGetValue(path, out var o) && (type == null || type.IsInstanceOfType(o))) return o;
			if (string.IsNullOrEmpty(ResourcesPath)) return null;
			var full = System.IO.Path.Combine(ResourcesPath, path);
			var dir = System.IO.Path.GetDirectoryName(full);
			if (!System.IO.Directory.Exists(dir)) return null;
			foreach (var file in System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(full) + ".*"))
			{
				var ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
				string name = System.IO.Path.GetFileName(path);
				if (new[] { ".txt", ".xml", ".json", ".bytes", ".csv" }.Contains(ext) && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
					return new TextAsset(System.IO.File.ReadAllBytes(file)) { name = name };
				if ((ext == ".png" || ext == ".jpg") && (type == null || type.IsAssignableFrom(typeof(Texture2D))))
				{
					var t = new Texture2D(2, 2) { name = name };
					t.LoadImage(System.IO.File.ReadAllBytes(file));
					return t;
				}
				// A ScriptableObject asset: .json of its serialized fields, as JsonUtility writes them.
				if (ext == ".json" && type != null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
				{
					var so = (Object)Activator.CreateInstance(type, true);
					so.name = name;
					JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(file), so);
					(so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
					return so;
				}
			}
			return null;
		}

		// A prefab standing in for one the game does not have: outside the scene until instantiated.
		internal static GameObject AssetPlaceholder(string name)
		{
			return new GameObject(name) { placeholder = true, asset = true, keepOnLoad = true };
		}

		// ---- Instantiate ----
		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				// A copy of anything but a GameObject or Component is a member-wise clone, so
				// arrays, lists and other references in its fields are shared with the original,
				// unlike Unity, which copies the serialized data into the new object.
				var clone = original.CloneShallow();
				clone.name = original.name + "(Clone)";
				return clone;
			}
			var map = new Dictionary<Object, Object>();
			var root = CopyTree(src, map);
			root.asset = false;
			root.keepOnLoad = false;
			root.name = src.name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, false);
			if (position != null) root.transform.position = position.Value;
			if (rotation != null) root.transform.rotation = rotation.Value;
			foreach (var pair in map.ToList())
				if (pair.Key is Component sc && !(sc is Transform))
				{
					(sc as ISerializationCallbackReceiver)?.OnBeforeSerialize();
					CopyFields(sc, (Component)pair.Value, map);
					(pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				}
			foreach (var g in WholeTree(root).ToList())
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
					if (!mb.destroyed && !mb.awoken && g.activeInHierarchy) Awaken(mb);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, placeholder = src.placeholder };
			g.activeSelfValue = src.activeSelfValue;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				n.placeholderFilled = true;
				n.blank = c.blank;
				if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
				g.components.Add(n);
				if (n is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = n;
			}
			foreach (var child in src.transform.children.ToList())
				if (!child.go.destroyed) CopyTree(child.go, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool all = IsStandIn(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all || (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
						f.SetValue(dst, Remap(f.GetValue(src), map, 0));
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				// A null field stays null in the clone, where Unity's serializer gives a field of
				// a [Serializable] class type a new instance.
				case null: return null;
				case Object o: return map.TryGetValue(o, out var n) ? n : o;
				case Array a when depth < 4:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
					return arr;
				case IList l when depth < 4 && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) list.Add(Remap(x, map, depth + 1));
					return list;
				// Dictionaries are copied into the clone here, while Unity does not serialize
				// them, so a Unity clone keeps whatever its field initializer made.
				case IDictionary d when depth < 4 && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
					var dict = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry x in d) dict[x.Key] = Remap(x.Value, map, depth + 1);
					return dict;
				// An object of a [Serializable] class is copied too, its references into the tree remapped.
				case object o when depth < 4 && IsSerializableClass(o.GetType()) && o.GetType().GetConstructor(Type.EmptyTypes) != null:
					var copy = Activator.CreateInstance(o.GetType());
					foreach (var f in SerializedFields(o.GetType())) f.SetValue(copy, Remap(f.GetValue(o), map, depth + 1));
					return copy;
			}
			return v;
		}
	}

	public static class Time
	{
		internal static double timeD, unscaledD;
		public static float time { get { return (float)timeD; } }
		/// <summary>
		/// Counts frames times 1/60 s, not real time as in Unity.
		/// </summary>
		public static float unscaledTime { get { return (float)unscaledD; } }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// A fixed 1/60 s times timeScale, where Unity's deltaTime is the measured length of the
		/// last frame.
		/// </summary>
		public static float deltaTime { get { return EngineHost.FrameLength * timeScale; } }
		public static float unscaledDeltaTime { get { return EngineHost.FrameLength; } }
		public static int frameCount { get; private set; }

		// A moment is reached once the clock is within a millionth of a second of it.
		internal static bool Reached(double at) { return timeD + 1e-6 >= at; }
		internal static void Advance()
		{
			frameCount++;
			timeD += (double)EngineHost.FrameLength * timeScale;
			unscaledD = frameCount * (double)EngineHost.FrameLength;
		}
		internal static void Reset() { timeD = unscaledD = 0; frameCount = 0; timeScale = 1f; }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;
		internal void Stop() { EngineHost.StopCoroutine(this); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
