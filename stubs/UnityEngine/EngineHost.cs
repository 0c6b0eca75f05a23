// Stand-in for the Unity 4 engine (UnityEngine): EngineHost, the host's side (not Unity's): scenes, prefabs, assets, input, settings and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		// The world: scene objects and scripts in creation order (prefabs are not in them).
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly List<(string name, bool additive, int frame, AsyncOperation op)> loads = new List<(string, bool, int, AsyncOperation)>();
		static int deferDepth;
		static List<MonoBehaviour> deferred = new List<MonoBehaviour>();

		// Input for the next frame.
		internal static Touch[] touches = new Touch[0];
		internal static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		public static Vector3 MousePosition;
		public static bool MouseDown, MouseUp;
		public static Vector2? GuiClick;

		// Settings read by Screen, SystemInfo and Application.
		public static int ScreenWidth, ScreenHeight;
		public static float ScreenDpi;
		public static string PersistentDataPath, StreamingAssetsPath;
		public static RuntimePlatform Platform;
		public static NetworkReachability Reachability;
		public static int SystemMemorySize;
		public static string OperatingSystem;
		public static SystemLanguage Language;
		public static bool QuitRequested;
		public static float FrameTime;

		public static TextWriter Log = Console.Out;
		public static readonly List<string> Calls = new List<string>();

		static EngineHost() { Defaults(); }

		static void Defaults()
		{
			SetScreen(1024, 768, 132f);
			PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
			StreamingAssetsPath = Path.Combine(Path.GetTempPath(), "unity-standin", "streaming");
			Platform = RuntimePlatform.Android;
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			SystemMemorySize = 1024;
			OperatingSystem = "Android OS 4.4";
			Language = SystemLanguage.English;
			QuitRequested = false;
			FrameTime = 1f / 30f;
		}

		public static void Record(string line) { Calls.Add(line); }
		public static void SetScreen(int width, int height, float dpi) { ScreenWidth = width; ScreenHeight = height; ScreenDpi = dpi; }
		public static void SetTouches(params Touch[] touches) { EngineHost.touches = touches ?? new Touch[0]; }
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		public static void RegisterScene(string name, Action place) { scenes[name] = place; }
		public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

		/// <summary>Builds a prefab: an asset outside the scene that gets no messages; Object.Instantiate makes live copies.</summary>
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			GameObject root;
			BeginDefer();
			try
			{
				root = build();
				foreach (GameObject go in Tree(root)) { go.asset = true; objects.Remove(go); }
				behaviours.RemoveAll(b => b.gameObject.asset);
			}
			finally { EndDefer(); }
			prefabs.Add(root);
			return root;
		}

		public static void LoadFirstScene(string name) { Place(name); Application.loadedLevelName = name; }

		/// <summary>One frame, in Unity's order: input, Start, FixedUpdate steps, Update, coroutines, scene loads,
		/// rendering, OnGUI, end-of-frame coroutines, destroys.</summary>
		public static void Step(float dt)
		{
			Time.frameDelta = dt * Time.timeScale;
			Time.now += Time.frameDelta;
			Time.real += dt;
			Time.frameCount++;
			Input.BeginFrame();

			for (int i = 0; i < behaviours.Count; i++) // Start, also for scripts that appear while this runs
			{
				MonoBehaviour mb = behaviours[i];
				if (mb.destroyed || !mb.live || mb.started) continue;
				mb.started = true;
				if (Messages.Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
			}

			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedUpdate = true;
				try
				{
					Each("FixedUpdate");
					Physics2DWorld.Step(Time.fixedDeltaTime);
				}
				finally { Time.inFixedUpdate = false; }
			}

			Each("Update");
			Scheduler.Resume(false);

			foreach (var load in loads.ToArray())
			{
				// An additive request always completes on the next frame's step, with progress
				// jumping from 0 to 1. Unity's async loads take an unfixed number of frames and
				// report progress along the way.
				if (load.additive && load.frame >= Time.frameCount) continue;
				loads.Remove(load);
				if (!load.additive)
					foreach (GameObject go in objects.ToArray())
						if (!go.destroyed && go.transform.parentT == null && !go.keep) DestroyNow(go);
				Place(load.name);
				if (!load.additive) Application.loadedLevelName = load.name;
				if (load.op != null) { load.op.isDone = true; load.op.progress = 1f; }
			}

			// Only OnPreRender and OnPostRender are sent, back to back, to camera objects. Nothing
			// is drawn.
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Camera cam = go.GetComponent<Camera>();
				if (cam == null || !cam.enabled) continue;
				SendToScripts(go, "OnPreRender");
				SendToScripts(go, "OnPostRender");
			}

			// OnGUI is sent once per frame here. Unity calls it at least twice per frame, for
			// layout and repaint, and more with input events.
			Each("OnGUI");
			Input.guiClick = null;
			Scheduler.Resume(true);

			for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
			destroyQueue.Clear();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++) Step(FrameTime);
		}

		public static void Pause(bool paused) { SendToActive("OnApplicationPause", paused, true); }

		/// <summary>Tears the whole world down (OnDisable/OnDestroy) and puts time, input, settings and stores back to their start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
			foreach (GameObject p in prefabs) DestroyNow(p);
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); prefabs.Clear(); loads.Clear();
			deferred.Clear(); deferDepth = 0;
			scenes.Clear(); assets.Clear();
			Scheduler.Clear();
			touches = new Touch[0]; keysPressed.Clear(); MousePosition = default(Vector3); MouseDown = MouseUp = false; GuiClick = null;
			Input.Reset();
			PlayerPrefs.Clear();
			Calls.Clear();
			Time.Reset();
			Random.seed = 0;
			Application.loadedLevelName = "";
			Defaults();
			Shader.ClearGlobals();
			Physics2DWorld.Clear();
		}

		/// <summary>The scene as an indented tree: name, world position, localScale, z rotation, state, animation, hidden renderers.</summary>
		public static string Describe()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.transform.parentT == null) Describe(go, 0, sb);
			return sb.ToString();
		}

		static void Describe(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(go.name);
			if (!go.activeSelf) { sb.AppendLine(" (inactive)"); return; }
			Transform t = go.transform;
			sb.Append(" pos=").Append(V(t.position)).Append(" scale=").Append(V(t.localScale)).Append(" rotZ=").Append(F(t.eulerAngles.z));
			foreach (Component c in go.components)
			{
				if (c is Renderer r && !r.enabled) sb.Append(" hidden");
				if (c is Renderer m && m.sharedMaterial != null && m.sharedMaterial.m_Floats.ContainsKey(Shader.PropertyToID("_Alpha")))
					sb.Append(" _Alpha=").Append(F(m.sharedMaterial.GetFloat("_Alpha")));
				if (c is AudioSource a && a.isPlaying) sb.Append(" audio=").Append(a.clip ? a.clip.name : "?").Append("@").Append(F(a.volume));
				if (c is GUITexture g) sb.Append(g.enabled ? " guiTexture=on" : " guiTexture=off");
				if (c is Camera cam) sb.Append(" background=").Append(V(new Vector3(cam.backgroundColor.r, cam.backgroundColor.g, cam.backgroundColor.b)));
				if (c is Animation legacy && legacy.isPlaying) sb.Append(" legacyAnim=").Append(legacy.clip.name);
				string anim = AnimationName(c);
				if (anim != null) sb.Append(" anim=").Append(anim);
			}
			sb.AppendLine();
			foreach (Transform child in t.children) Describe(child.gameObject, depth + 1, sb);
		}

		static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
		static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }

		// A MeshAnimator-like script: a property or field named "Animation" whose value has a name.
		static readonly Dictionary<Type, MemberInfo> animationMembers = new Dictionary<Type, MemberInfo>();
		static string AnimationName(Component c)
		{
			Type type = c.GetType();
			MemberInfo m;
			if (!animationMembers.TryGetValue(type, out m))
			{
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				animationMembers[type] = m = (MemberInfo)type.GetProperty("Animation", all) ?? type.GetField("Animation", all);
			}
			object value = m is PropertyInfo p ? p.GetValue(c) : m is FieldInfo f ? f.GetValue(c) : null;
			if (value is Object o) return o ? o.name : null;
			return value == null ? null : value.ToString();
		}

		// ---- engine internals used by the other files ----

		internal static void BeginDefer() { deferDepth++; }
		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			List<MonoBehaviour> list = deferred;
			deferred = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in list) { mb.deferred = false; Sync(mb); }
		}

		internal static void Register(MonoBehaviour mb)
		{
			if (mb.gameObject.asset) return;
			behaviours.Add(mb);
			if (deferDepth > 0) { mb.deferred = true; deferred.Add(mb); }
			else Sync(mb);
		}

		/// <summary>Brings a script's messages in line with its state: Awake once its object is active, then OnEnable/OnDisable.</summary>
		internal static void Sync(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.deferred || mb.gameObject.asset) return;
			if (!mb.awoken)
			{
				if (!mb.gameObject.activeInHierarchy) return;
				mb.awoken = true;
				Messages.Send(mb, "Awake");
			}
			bool want = mb.isEnabled && mb.gameObject.activeInHierarchy;
			if (want == mb.live) return;
			mb.live = want;
			Messages.Send(mb, want ? "OnEnable" : "OnDisable");
		}

		/// <summary>After an object's active state changed: messages for its whole tree; scripts of inactive objects lose their coroutines.</summary>
		internal static void Refresh(GameObject root)
		{
			foreach (GameObject go in Tree(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb)
					{
						Sync(mb);
						if (!go.activeInHierarchy) Scheduler.Stop(mb, null);
					}
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
			return list;
		}

		/// <summary>Destroys at once: OnDisable (if enabled) and OnDestroy (if awoken), then the object compares equal to null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject root)
			{
				List<GameObject> tree = Tree(root);
				List<MonoBehaviour> scripts = new List<MonoBehaviour>();
				foreach (GameObject go in tree)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb) scripts.Add(mb);
				foreach (MonoBehaviour mb in scripts)
					if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
				foreach (MonoBehaviour mb in scripts)
					if (mb.awoken) Messages.Send(mb, "OnDestroy");
				foreach (GameObject go in tree)
				{
					foreach (Component c in go.components)
					{
						if (c is MonoBehaviour mb) Scheduler.Stop(mb, null);
						c.destroyed = true;
					}
					go.destroyed = true;
				}
				Transform parent = root.transform.parentT;
				if (!ReferenceEquals(parent, null)) parent.children.Remove(root.transform);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				if (comp is MonoBehaviour mb)
				{
					if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
					if (mb.awoken) Messages.Send(mb, "OnDestroy");
					Scheduler.Stop(mb, null);
				}
				comp.go.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = additive ? new AsyncOperation() : null;
			loads.Add((name, additive, Time.frameCount, op));
			return op;
		}

		/// <summary>Runs a scene's placing code with messages deferred, then Awake/OnEnable for what it placed.</summary>
		static void Place(string name)
		{
			Action place;
			if (!scenes.TryGetValue(name, out place)) { Debug.LogError("Level '" + name + "' is not registered."); return; }
			Debug.Log("Level \"" + name + "\" placed");
			BeginDefer();
			try { place(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
			finally { EndDefer(); }
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Messages.Send(mb, message);
		}

		static void SendToScripts(GameObject go, string message)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.live) Messages.Send(mb, message);
		}

		/// <summary>To every awoken script of an active object (OnApplicationPause, OnApplicationQuit).</summary>
		internal static void SendToActive(string message, object arg, bool withArg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, arg, withArg);
		}
	}
}
