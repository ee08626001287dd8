// Stand-in for the Unity player loop, scene loading and Resources: the host program (or a test)
// registers scene and prefab builders, loads the first scene and calls Host.Step for each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();
		internal static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
		private static List<Action> nextFrame = new List<Action>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested;
		public static event Action Resetting;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string name, Func<GameObject> build) { prefabs[name] = build; }
		public static void NextFrame(Action action) { nextFrame.Add(action); }

		public static IEnumerable<GameObject> GameObjects
		{
			get { foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.asset) yield return go; }
		}

		public static void Step(float deltaTime)
		{
			// smoothDeltaTime is just this step's delta, with none of Unity's smoothing over
			// recent frames.
			Time.deltaTime = Time.smoothDeltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			foreach (AsyncOperation op in sceneLoads.ToArray())
			{
				if (op.progress < 0.9f)
					op.progress = 0.9f;
				else if (op.allowSceneActivation)
				{
					sceneLoads.Remove(op);
					Load(op.sceneName);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>())
				if (!b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			// Physics is stepped once per step with the whole delta, whereas Unity simulates in
			// fixed increments, zero or more times a frame.
			Physics2D.Simulate(deltaTime);
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>())
				if (b.started && b.isActiveAndEnabled && !b.destroyed)
					Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready)
					c.Step();
			coroutines.RemoveAll(c => c.done);
			List<Action> due = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in due)
				a();
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			Input.EndFrame();
		}

		// The app leaves the screen (true) or comes back (false): OnApplicationPause to every active behaviour.
		public static void Pause(bool paused)
		{
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>())
				if (b.isActiveAndEnabled && !b.destroyed)
					Send(b, "OnApplicationPause", new object[] { paused });
		}

		public static void Reset()
		{
			Resetting?.Invoke();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			loadedPrefabs.Clear();
			sceneLoads.Clear();
			nextFrame.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
			Input.lastKeys.Clear();
			Input.lastMouseButton = false;
			Time.time = 0f;
			Camera.all.Clear();
			Physics2D.Clear();
			SceneManager.Clear();
		}

		internal static void Load(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.keep && !go.asset && go.transform.parent == null)
					DestroyNow(go);
			SceneManager.active = new Scene(name);
			if (!scenes.TryGetValue(name, out Action build))
				throw new ArgumentException("Scene not registered: " + name);
			build();
			SceneManager.RaiseLoaded();
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c == null)
				{
					obj.destroyed = true;
					return;
				}
				if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
					Send(c, "OnDisable");
				if (c.awoken)
					Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform)
				DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray())
				if (!(c is Transform))
					DestroyNow(c);
			go.destroyed = true;
			go.transform.destroyed = true;
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		internal static void RefreshActive(GameObject go)
		{
			bool now = go.activeInHierarchy && !go.destroyed;
			if (now != go.wasActive)
			{
				go.wasActive = now;
				foreach (Component c in go.components.ToArray())
				{
					if (now && !c.awoken)
						Wake(c);
					else if (c is Behaviour b && b.enabled && c.awoken)
						Send(c, now ? "OnEnable" : "OnDisable");
				}
			}
			foreach (Transform child in go.transform)
				RefreshActive(child.gameObject);
		}

		internal static void Wake(Component c)
		{
			c.awoken = true;
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed)
				Send(c, "OnEnable");
		}

		internal static void Send(Component target, string message, object[] args = null)
		{
			string key = target.GetType().FullName + "." + message;
			if (!methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == message && m.GetParameters().Length == (args == null ? 0 : args.Length))
							method = m;
				methods[key] = method;
			}
			if (method == null || target.destroyed)
				return;
			try
			{
				// Any returned enumerator is dropped, so an IEnumerator Start or other message
				// never runs as a coroutine, unlike in Unity.
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }

		private static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject) || Host.prefabs.ContainsKey(path))
			{
				if (!Host.loadedPrefabs.TryGetValue(path, out GameObject prefab) && Host.prefabs.ContainsKey(path))
				{
					prefab = Build(path);
					prefab.asset = true;
					Host.loadedPrefabs[path] = prefab;
				}
				return prefab;
			}
			// Other types are never looked up: each call makes a new blank object named after the
			// path (an 8 by 8 sprite for Sprite), whereas Unity loads the asset or gives null.
			Object asset = type == typeof(Sprite) ? Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f)) : (Object)Activator.CreateInstance(type);
			asset.name = path;
			return asset;
		}

		internal static GameObject Build(string path)
		{
			GameObject go = Host.prefabs[path]();
			go.prefabName = path;
			return go;
		}

		/// <summary>
		/// Returns an already finished operation and frees nothing, whereas Unity unloads
		/// unreferenced assets asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		private readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		internal static Scene active;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName).progress = 0.9f; }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation { sceneName = sceneName };
			Host.sceneLoads.Add(op);
			return op;
		}

		internal static void RaiseLoaded() { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }

		internal static void Clear()
		{
			sceneLoaded = null;
			active = new Scene();
		}
	}
}
