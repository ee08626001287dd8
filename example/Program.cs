// The host program: sets the data folder, starts the Entry scene and runs frames of 1/60 s until the
// main menu is up, then plays typed commands from standard input (see README) until end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Mitatro;

public static class Program
{
	const float Frame = 1f / 60f;
	static Dictionary<Rigidbody2D, Vector3> lastPositions = new Dictionary<Rigidbody2D, Vector3>();
	static readonly List<Rigidbody2D> moved = new List<Rigidbody2D>();

	public static int Main(string[] args)
	{
		string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Scenes.Register();
		SceneManager.LoadScene("Entry");
		int frames = 0;
		while (!MainMenuUp())
		{
			if (++frames > 60 * 30 || Host.QuitRequested)
			{
				Console.WriteLine("main menu not reached after " + frames + " frames");
				return 1;
			}
			Step();
		}
		Console.WriteLine("main menu up after " + frames + " frames");
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			switch (w[0])
			{
				case "wait":
					for (int i = Mathf.RoundToInt(Number(w, 1) * 60f); i > 0 && !Host.QuitRequested; i--)
						Step();
					break;
				case "click":
					Click(w.Length > 1 ? w[1] : "");
					break;
				case "back":
					Input.keys.Add(KeyCode.Escape);
					Step();
					Input.keys.Remove(KeyCode.Escape);
					break;
				case "touch":
					Input.mouseButton = true;
					Input.mousePosition = new Vector3(Number(w, 1), Number(w, 2), 0f);
					break;
				case "release":
					Input.mouseButton = false;
					break;
				case "tilt":
					Input.acceleration = new Vector3(Number(w, 1), 0f, 0f);
					break;
				case "look":
					Look();
					break;
				case "background":
					// The frame the app is away is as long as Unity lets a frame be (maximumDeltaTime, 1/3 s).
					Host.Pause(true);
					Step(1f / 3f);
					Host.Pause(false);
					break;
				case "quit":
					return 0;
				default:
					Console.WriteLine("unknown command: " + line.Trim());
					break;
			}
		}
		return 0;
	}

	static float Number(string[] w, int i)
	{
		return w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0f;
	}

	// The main menu is up once the Landing scene's main menu screen has slid onto the screen.
	static bool MainMenuUp()
	{
		LandingController landing = UnityEngine.Object.FindObjectOfType<LandingController>();
		if (landing == null || landing.MainMenu == null)
			return false;
		Transition t = landing.MainMenu.GetComponent<Transition>();
		return t.transform.position == t.OnScreenPosition;
	}

	// One frame; afterwards, moved lists the bodies whose position changed in it.
	static void Step(float length = Frame)
	{
		Host.Step(length);
		Dictionary<Rigidbody2D, Vector3> now = new Dictionary<Rigidbody2D, Vector3>();
		moved.Clear();
		foreach (Rigidbody2D body in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>())
		{
			now[body] = body.transform.position;
			if (lastPositions.TryGetValue(body, out Vector3 p) && p != body.transform.position)
				moved.Add(body);
		}
		lastPositions = now;
	}

	static Vector3 ScreenPoint(Transform t)
	{
		return Camera.main != null ? Camera.main.WorldToScreenPoint(t.position) : t.position;
	}

	static bool OnScreen(Transform t)
	{
		Vector3 p = ScreenPoint(t);
		return p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
	}

	static bool Under<T>(Transform t, Func<T, bool> test = null) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null && (test == null || test(c)))
				return true;
		}
		return false;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : t.parent.name + "/" + t.name;
	}

	// The texts on screen (UI texts only under a canvas), top to bottom, and the free bodies that moved
	// in the last frame, with their screen points.
	static void Look()
	{
		List<KeyValuePair<Vector3, string>> shown = new List<KeyValuePair<Vector3, string>>();
		foreach (GameObject go in Host.GameObjects)
		{
			if (!go.activeInHierarchy || !OnScreen(go.transform))
				continue;
			Text ui = go.GetComponent<Text>();
			TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
			TextMesh mesh = go.GetComponent<TextMesh>();
			TextMeshPro pro = go.GetComponent<TextMeshPro>();
			bool canvas = Under<Canvas>(go.transform, c => c.enabled);
			string text = null;
			if (ui != null && ui.enabled && canvas)
				text = ui.text;
			else if (tmp != null && tmp.enabled && canvas)
				text = tmp.text;
			else if (mesh != null)
				text = mesh.text;
			else if (pro != null && pro.enabled)
				text = pro.text;
			if (!string.IsNullOrEmpty(text))
				shown.Add(new KeyValuePair<Vector3, string>(ScreenPoint(go.transform), "text " + PathOf(go.transform) + ": " + text.Replace("\n", " / ")));
		}
		shown.Sort((a, b) => a.Key.y != b.Key.y ? b.Key.y.CompareTo(a.Key.y) : a.Key.x.CompareTo(b.Key.x));
		foreach (KeyValuePair<Vector3, string> s in shown)
			Console.WriteLine(s.Value);
		foreach (Rigidbody2D body in moved)
		{
			if (body == null || !body.gameObject.activeInHierarchy || body.isKinematic || !body.simulated)
				continue;
			HingeJoint2D joint = body.GetComponent<HingeJoint2D>();
			if (joint != null && joint.enabled && joint.connectedBody != null)
				continue;
			Vector3 p = ScreenPoint(body.transform);
			Console.WriteLine("body " + body.name + " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
		}
	}

	// Invokes the named active button (NAME or PARENT/NAME), preferring one on screen; the UI blocker and
	// an open modal dialogue (for buttons outside it) stop the click, as their images catch the pointer.
	static void Click(string name)
	{
		string[] parts = name.Split('/');
		Button found = null;
		foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
			if (b.isActiveAndEnabled && Matches(b.transform, parts) && (found == null || !OnScreen(found.transform) && OnScreen(b.transform)))
				found = b;
		ModalDialogueController modal = ModalDialogueController.instance;
		if (found == null)
			Console.WriteLine("no active button " + name);
		else if (UIBlocker.Instance != null && UIBlocker.Instance.gameObject.activeInHierarchy)
			Console.WriteLine("blocked: " + name);
		else if (modal != null && modal.gameObject.activeInHierarchy && !Under<ModalDialogueController>(found.transform))
			Console.WriteLine("blocked by dialogue: " + name);
		else
			found.onClick.Invoke();
	}

	static bool Matches(Transform t, string[] parts)
	{
		for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != parts[i])
				return false;
		return true;
	}
}
