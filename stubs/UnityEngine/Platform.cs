// Stand-in for Unity's player services: Application, Debug, Time, Screen, Input, Camera, WWW and
// the plain asset and renderer types (Texture2D, Sprite, Material, AudioClip, AudioSource, ...).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Czech, Dutch, English, French, German, Italian, Polish, Portuguese, Russian, Slovak, Spanish, Unknown }

	public static class Application
	{
		public static string persistentDataPath;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate;
		public static bool isPlaying { get { return true; } }
		public static string streamingAssetsPath { get { return "file://" + Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
			Host.OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static Vector3 acceleration;
		public static readonly List<KeyCode> keys = new List<KeyCode>();
		public static readonly List<Touch> touches = new List<Touch>();
		// The keys and the mouse button as the last frame left them.
		internal static readonly List<KeyCode> lastKeys = new List<KeyCode>();
		internal static bool lastMouseButton;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && lastMouseButton && !mouseButton; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		internal static void EndFrame()
		{
			lastKeys.Clear();
			lastKeys.AddRange(keys);
			lastMouseButton = mouseButton;
		}
	}

	public class Camera : Behaviour
	{
		internal static readonly List<Camera> all = new List<Camera>();

		public float orthographicSize = 5f;
		public Color backgroundColor;

		public Camera() { all.Add(this); }

		/// <summary>
		/// Unity returns the enabled camera tagged MainCamera; this stub returns the most recently
		/// created enabled camera on an active object.
		/// </summary>
		public static Camera main
		{
			get
			{
				for (int i = all.Count - 1; i >= 0; i--)
					if (!all[i].destroyed && all[i].isActiveAndEnabled)
						return all[i];
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>
		/// Camera rotation is ignored in both conversions, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / pixelHeight - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
		}

		internal Bounds View { get { return new Bounds(transform.position, new Vector3(2f * orthographicSize * aspect, 2f * orthographicSize, float.MaxValue)); } }
	}

	public class WWW : IDisposable
	{
		private readonly int frame = Time.frameCount;
		private readonly byte[] data;

		/// <summary>
		/// The file is read at once and http URLs are treated as local paths, so they fail with an
		/// error, while Unity fetches them over the network.
		/// </summary>
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return Time.frameCount > frame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }

		public Texture2D textureNonReadable
		{
			get
			{
				// No image is decoded: only the width and height from a PNG header are used, and
				// anything else gives an 8 by 8 texture.
				bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
				Texture2D t = png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
				t.name = url;
				return t;
			}
		}

		private int BigEndian(int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		public void Dispose() { }
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public enum SpriteMeshType { FullRect, Tight }

	public class Texture2D : Object
	{
		public Texture2D() : this(8, 8) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// The pivot is ignored, so the bounds are always centred on zero, unlike Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
		}
	}

	public class Material : Object { }

	public class Font : Object
	{
		public Material material = new Material();
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class PhysicsMaterial2D : Object { }

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports one second here, and AudioSource never advances time or honours the
		/// Play delay.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Play(ulong delay) { isPlaying = true; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public Material sharedMaterial;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool isVisible { get { return Camera.main != null && bounds.Intersects(Camera.main.View); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size;
				return new Bounds(transform.position, new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, 0f));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text;
		public Font font;
		public TextAnchor anchor;
		public int fontSize;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		private MainModule module = new MainModule();
		public bool isPlaying { get; private set; }
		public MainModule main { get { return module; } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }

		public class MainModule
		{
			public MinMaxGradient startColor { get; set; }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
	}
}
