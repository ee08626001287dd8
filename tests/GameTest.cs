using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh engine, the game's singletons and static events cleared, and a new
// temporary data folder for each test.
public abstract class GameTest : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest() { Restart(); }

	// Like a new start of the app: the engine and the game's static state are new, the data folder stays.
	protected void Restart()
	{
		Host.Reset();
		foreach (Type type in typeof(Data).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters)
				{
					if (field.GetValue(null) is IList list)
						list.Clear();
					else if (field.GetValue(null) is IDictionary map)
						map.Clear();
					else
						field.SetValue(null, null);
				}
		Directory.CreateDirectory(DataFolder);
		Application.persistentDataPath = DataFolder;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.systemLanguage = SystemLanguage.English;
		Input.keys.Clear();
		Input.touches.Clear();
		Input.mouseButton = false;
		Input.acceleration = Vector3.zero;
		UnityEngine.Random.InitState(1);
	}

	protected static void Boot()
	{
		Scenes.Register();
		SceneManager.LoadScene("Entry");
		Frames(5f);
	}

	// The active button named NAME or PARENT/NAME.
	protected static Button Find(string path)
	{
		foreach (Button b in Object.FindObjectsOfType<Button>())
			if (b.name == path || b.transform.parent != null && b.transform.parent.name + "/" + b.name == path)
				return b;
		throw new InvalidOperationException("no active button " + path);
	}

	protected static void Click(string path, float seconds = 1.5f)
	{
		Find(path).onClick.Invoke();
		Frames(seconds);
	}

	// What is logged while the action runs (the service stand-ins log their calls).
	protected static string Output(Action action)
	{
		TextWriter was = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(was); }
		return log.ToString();
	}

	protected static string StreamingAssets { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

	protected static void Frames(float seconds)
	{
		for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
			Host.Step(1f / 60f);
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(DataFolder, true);
	}
}
