// Stand-in for Unity's engine (not the engine): the frame loop, messages, coroutines and scene loading.
// EngineHost is the stand-in's own host side (not Unity's API): the Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator enumerator;
			public string methodName;
			public object wait;
			public int waitFrame;
			public double waitUntil;
			public bool done;
		}

		class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Routine> routines = new List<Routine>();
		static List<PendingLoad> pendingLoads = new List<PendingLoad>();
		static List<string> sceneNames = new List<string>();
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static List<WWW> downloads = new List<WWW>();

		/// <summary>Frames run so far.</summary>
		public static int Frame { get; private set; }

		/// <summary>Exceptions that scripts threw (each is also logged, as the engine does).</summary>
		public static int Exceptions { get; private set; }

		/// <summary>The scenes loaded now: the last non-additive one and those added to it.</summary>
		public static List<string> LoadedScenes = new List<string>();

		/// <summary>Called with each scene's name once it is loaded.</summary>
		public static event Action<string> SceneLoaded;

		public static void RegisterScene(string name, Action build)
		{
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			builders[name] = build;
		}

		public static void LoadScene(string name)
		{
			QueueLoad(name, false);
		}

		/// <summary>All live objects (active or not).</summary>
		public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToList(); } }

		internal static bool IsLoading { get { return pendingLoads.Count > 0; } }

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			PendingLoad load = new PendingLoad { name = name, additive = additive, operation = new AsyncOperation() };
			pendingLoads.Add(load);
			return load.operation;
		}

		/// <summary>Runs one frame with the touches and keys of that frame.</summary>
		public static void Step(Touch[] touches, params KeyCode[] frameKeys)
		{
			Frame++;
			Time.time = (float)(Frame * (double)FrameTime);
			// Time.deltaTime is fixed at FrameTime for every frame here, unlike Unity, where it is
			// the measured length of the last frame.
			Time.deltaTime = FrameTime;
			Input.touches = touches ?? new Touch[0];
			keys = new HashSet<KeyCode>(frameKeys);

			RunLoads();
			RunStarts();
			// FixedUpdate runs exactly once per frame, right before Physics.Step, unlike Unity,
			// which runs it on its own fixed timestep: zero, one or several times per frame.
			foreach (MonoBehaviour b in Behaviours()) Send(b, "FixedUpdate");
			Physics.Step();
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Send(b, "Update");
			foreach (WWW www in downloads.ToList()) www.Wait();
			downloads.RemoveAll(w => w.isDone);
			foreach (Routine r in routines.ToList()) if (Ready(r)) Advance(r);
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Send(b, "LateUpdate");
			foreach (Routine r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList()) Advance(r);
			RunDestroys();
		}

		/// <summary>Sends OnApplicationFocus and OnApplicationPause to every object.</summary>
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationFocus", !paused);
			Broadcast("OnApplicationPause", paused);
		}

		/// <summary>Forgets every object, scene, coroutine, setting and input: a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) Kill(go);
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			pendingLoads.Clear();
			sceneNames.Clear();
			builders.Clear();
			downloads.Clear();
			LoadedScenes.Clear();
			SceneLoaded = null;
			keys.Clear();
			Frame = 0;
			Exceptions = 0;
			Time.time = 0;
			Input.touches = new Touch[0];
			PlayerPrefs.Forget();
			Physics.contacts.Clear();
		}

		static void RunLoads()
		{
			while (pendingLoads.Count > 0)
			{
				PendingLoad load = pendingLoads[0];
				Action build;
				if (!builders.TryGetValue(load.name, out build))
				{
					Debug.LogError("Level '" + load.name + "' couldn't be loaded because it has not been added to the build settings.");
					pendingLoads.RemoveAt(0);
					load.operation.isDone = true;
					continue;
				}
				if (!load.additive)
				{
					foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad).ToList())
						Kill(go);
					objects.RemoveAll(o => o.destroyed);
				}
				if (!load.additive) LoadedScenes.Clear();
				LoadedScenes.Add(load.name);
				build();
				pendingLoads.RemoveAt(0);
				load.operation.isDone = true;
				if (SceneLoaded != null) SceneLoaded(load.name);
				Broadcast("OnLevelWasLoaded", sceneNames.IndexOf(load.name));
			}
		}

		static void RunStarts()
		{
			List<MonoBehaviour> pending;
			while ((pending = Behaviours().Where(b => !b.started).ToList()).Count > 0)
			{
				foreach (MonoBehaviour b in pending)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		static void RunDestroys()
		{
			foreach (Object o in destroyQueue.ToList())
			{
				if (o is GameObject)
					Kill((GameObject)o);
				else if (o is Component)
				{
					o.destroyed = true;
					((Component)o).gameObject.components.Remove((Component)o);
				}
			}
			destroyQueue.Clear();
			objects.RemoveAll(o => o.destroyed);
		}

		static void Kill(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
			foreach (Component c in go.components.ToList()) Send(c, "OnDestroy");
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			Transform parent = go.transform.parent;
			if (parent != null) parent.children.Remove(go.transform);
			routines.RemoveAll(r => r.owner.gameObject == go);
		}

		/// <summary>Enabled behaviours of active objects, in creation order.</summary>
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.enabled && !b.destroyed) list.Add(b);
				}
			}
			return list;
		}

		static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList())
						Send(c, message, arg);
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			foreach (Component c in go.components.ToList()) Awake(c);
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.active) AwakeTree(child.gameObject);
		}

		internal static void StopInactiveCoroutines()
		{
			routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
		}

		/// <summary>The message of that name on the runtime type, whatever its access: the most derived one.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (messageCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			messageCache[key] = m;
			return m;
		}

		internal static void Send(Component c, string message, params object[] args)
		{
			if (c.destroyed) return;
			MethodInfo m = FindMessage(c.GetType(), message);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length > args.Length) return;
			object result = Call(() => m.Invoke(c, args.Take(ps.Length).ToArray()));
			IEnumerator e = result as IEnumerator;
			if (e != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, e, message);
		}

		static object Call(Func<object> f)
		{
			try
			{
				return f();
			}
			catch (TargetInvocationException ex)
			{
				Exceptions++;
				Debug.LogError(ex.InnerException.GetType().Name + ": " + ex.InnerException.Message + "\n" + ex.InnerException.StackTrace);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string methodName)
		{
			Routine r = new Routine { owner = owner, enumerator = e, methodName = methodName };
			routines.Add(r);
			Advance(r);
			return new Coroutine { routine = r };
		}

		static bool Ready(Routine r)
		{
			if (!routines.Contains(r)) return false;
			object w = r.wait;
			if (w == null) return r.waitFrame < Frame;
			if (w is WaitForSeconds) return Time.time >= r.waitUntil - 1e-4;
			if (w is WaitForEndOfFrame) return false;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).routine.done;
			return r.waitFrame < Frame;
		}

		static void Advance(Routine r)
		{
			if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
			{
				Finish(r);
				return;
			}
			bool more = false;
			try
			{
				more = r.enumerator.MoveNext();
			}
			catch (Exception ex)
			{
				Exceptions++;
				Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
			}
			if (!more)
			{
				Finish(r);
				return;
			}
			object w = r.enumerator.Current;
			if (w is IEnumerator) w = StartCoroutine(r.owner, (IEnumerator)w, null);
			r.wait = w;
			r.waitFrame = Frame;
			if (w is WaitForSeconds) r.waitUntil = Time.time + ((WaitForSeconds)w).seconds;
		}

		static void Finish(Routine r)
		{
			r.done = true;
			routines.Remove(r);
		}
	}

	public static class Time
	{
		public static float deltaTime = EngineHost.FrameTime;
		public static float time;
		public static int frameCount { get { return EngineHost.Frame; } }
		/// <summary>
		/// This gives frame-counted game time, unlike Unity, where it is real elapsed time that
		/// keeps counting whatever the frame loop does.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is a fixed value here, unlike Unity, which reports the actual window or
		/// display.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		static Touch? Finger0 { get { return touches.Where(t => t.fingerId == 0).Cast<Touch?>().FirstOrDefault(); } }

		public static Vector3 mousePosition
		{
			get
			{
				if (Finger0.HasValue) lastMouse = Finger0.Value.position;
				return lastMouse;
			}
		}

		static Vector3 lastMouse;

		public static bool GetKey(KeyCode key) { return EngineHost.keys.Contains(key); }
		/// <summary>
		/// This is true on every frame that lists the key, unlike Unity, where GetKeyDown is true
		/// only on the first frame of a press.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
	}

	public static class Application
	{
		/// <summary>
		/// The platform is fixed to Android here, unlike Unity, which reports the platform it runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		/// <summary>
		/// This points at the system temporary folder, unlike Unity, which gives a per-application
		/// folder that persists.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static int targetFrameRate = 30;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get { return EngineHost.IsLoading; } }

		public static void LoadLevel(string name) { EngineHost.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.QueueLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineHost.QueueLoad(name, true); }

		/// <summary>The device is not here: the address is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Warnings and errors print to the console just as Log does, with no severity attached,
		/// unlike Unity's log.
		/// </summary>
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}
}
