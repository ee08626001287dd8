/*
 * Drives single behaviours and static helpers from the game and its libraries through host frames
 * of 1/60 s. Each test then checks the scale, rotation, position, text or value they leave. Most
 * tests build one object, step a set number of frames and read its transform. The pulse, wiggle
 * and tap tests also stop the motion part way through a cycle and check that the value then holds
 * still. The camera test changes the shared Screen.height and puts it back in a finally block, so
 * later tests see the old height.
 */
using System;
using System.Linq;
using Fenrotec;
using Mitatro;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The small behaviours and helpers.
public class BehaviourTests : GameTest
{
	// An inactive object with the given components: set its fields, then activate it (Awake runs then).
	private static GameObject Inactive(string name, params Type[] types)
	{
		GameObject go = new GameObject(name);
		// Deactivating before AddComponent matters: components added to an active object run Awake
		// at once, before the caller could set their fields.
		go.SetActive(false);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Steps the host clock count times by 1/60 s, so 60 frames make one simulated second and 19
	/// frames about 0.32 s.
	/// </summary>
	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.Step(1f / 60f);
	}

	[Fact]
	public void FlashingTextPulsesUntilStopped()
	{
		GameObject go = Inactive("Header", typeof(RectTransform), typeof(FlashingText));
		FlashingText flashing = go.GetComponent<FlashingText>();
		// ScaleDown is set while the object is inactive, so it is in place when the component
		// wakes. The asserts below expect the scale to swing between 1 and 1.3.
		flashing.ScaleDown = 1f;
		go.SetActive(true);

		// 19 frames reach the top of the pulse and 18 more bring it back to 1. Stopping 9 frames
		// into the next swing should freeze the scale part way up, between 1.1 and 1.2.
		Frames(19);
		Assert.Equal(new Vector3(1.3f, 1.3f, 1.3f), go.transform.localScale);
		Frames(18);
		Assert.Equal(Vector3.one, go.transform.localScale);
		Frames(9);
		flashing.StopFlashing();
		Vector3 stopped = go.transform.localScale;
		// Thirty more frames must leave the scale untouched, which shows StopFlashing halts the
		// pulse where it is rather than resetting it.
		Frames(30);
		Assert.Equal(stopped, go.transform.localScale);
		Assert.InRange(stopped.x, 1.1f, 1.2f);
	}

	[Fact]
	public void WigglingTransformGrowsAndShrinksUntilStopped()
	{
		// Built active at once, so the wiggle starts with its default settings.
		GameObject go = new GameObject("Phone", typeof(WigglingTransform));

		// After 61 frames both axes have grown into 1.1 to 1.3 but differ, so x and y are not
		// scaled in lockstep. 60 more frames bring the scale back to exactly one.
		Frames(61);
		Vector3 grown = go.transform.localScale;
		Assert.InRange(grown.x, 1.1f, 1.3f);
		Assert.InRange(grown.y, 1.1f, 1.3f);
		Assert.NotEqual(grown.x, grown.y);
		Frames(60);
		Assert.Equal(Vector3.one, go.transform.localScale);
		Frames(30);
		// Stopped 30 frames into the next cycle, the scale must stay above 1 and unchanged for the
		// following 60 frames.
		go.GetComponent<WigglingTransform>().StopWiggling();
		Vector3 stopped = go.transform.localScale;
		Frames(60);
		Assert.Equal(stopped, go.transform.localScale);
		Assert.True(stopped.x > 1f);
	}

	[Fact]
	public void TutorialTouchAnimationTapsWithTheHand()
	{
		GameObject go = new GameObject("Hand", typeof(Image), typeof(TutorialTouchAnimation));
		Image hand = go.GetComponent<Image>();
		// The widest tilt in a turn: the hand shakes past the angle it turns to, then stands upright again.
		Func<int, float> turn = frames =>
		{
			float widest = 0f;
			for (int i = 0; i < frames; i++)
			{
				Frames(1);
				// Euler angles come back in the range 0 to 360, so anything over 180 is shifted
				// down to read as a signed tilt, e.g. 343 becomes -17.
				float z = go.transform.eulerAngles.z > 180f ? go.transform.eulerAngles.z - 360f : go.transform.eulerAngles.z;
				// Keeps the signed angle with the largest size seen so far, so its sign tells
				// which way the hand leaned furthest.
				widest = Math.Abs(z) > Math.Abs(widest) ? z : widest;
			}
			return widest;
		};

		// The first second tilts one way past 17 degrees and leaves the hand upright, slightly
		// shrunk and opaque. The second tilts the other way, shrinks to 0.5 to 0.7 and fades out.
		// A third second brings back the scale and alpha.
		Assert.True(turn(61) < -17f);
		Assert.InRange(go.transform.localScale.x, 0.8f, 1f);
		Assert.Equal(0f, go.transform.eulerAngles.z, 2);
		Assert.Equal(1f, hand.color.a);
		Assert.True(turn(60) > 17f);
		Assert.InRange(go.transform.localScale.x, 0.5f, 0.7f);
		Assert.Equal(0f, go.transform.eulerAngles.z, 2);
		Assert.Equal(0f, hand.color.a);
		Frames(60);
		Assert.InRange(go.transform.localScale.y, 0.8f, 1f);
		Assert.Equal(1f, hand.color.a);
	}

	[Fact]
	public void TransformSpinnerTurnsClockwiseEveryFrame()
	{
		GameObject go = new GameObject("Spinner", typeof(TransformSpinner));
		float last = 0f;
		for (int i = 0; i < 60; i++)
		{
			Frames(1);
			float z = go.transform.eulerAngles.z;
			// Adding 360 before the modulo keeps the per-frame step positive across the wrap. For
			// example, last 3 and z 356.5 give (3 - 356.5 + 360) % 360 = 6.5. Six to seven degrees
			// a frame is 360 to 420 degrees a second, with z falling.
			Assert.InRange((last - z + 360f) % 360f, 6f, 7f);
			last = z;
		}
	}

	[Fact]
	public void ThemeObjectsDriftSidewaysAndTurnAtTheScreenEdges()
	{
		Scenes.Register();
		new GameObject("Camera", typeof(Camera));
		Func<ThemeObjectRenderer.Alignment, float, GameObject> cloud = (align, x) => {
			GameObject go = Object.Instantiate(Resources.Load<GameObject>("ThemeObjectRenderer"));
			go.GetComponent<ThemeObjectRenderer>().Align = align;
			// Each cloud gets a 100 by 100 sprite with a centred pivot, giving the renderer a size
			// to measure against the edges.
			go.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
			go.transform.position = new Vector3(x, 3f, 0f);
			return go;
		};
		// After one second, clouds started at 0 have drifted by alignment: LEFT by +0.125, RIGHT
		// by -0.125 and CENTER not at all. Clouds started near the edge they drift toward (LEFT at
		// 3.4, RIGHT at -3.4) are expected to have turned and moved back toward the middle.
		GameObject left = cloud(ThemeObjectRenderer.Alignment.LEFT, 0f), right = cloud(ThemeObjectRenderer.Alignment.RIGHT, 0f);
		GameObject center = cloud(ThemeObjectRenderer.Alignment.CENTER, 0f);
		GameObject atRightEdge = cloud(ThemeObjectRenderer.Alignment.LEFT, 3.4f), atLeftEdge = cloud(ThemeObjectRenderer.Alignment.RIGHT, -3.4f);

		Frames(60);

		Assert.Equal(0.125f, left.transform.position.x, 3);
		Assert.Equal(-0.125f, right.transform.position.x, 3);
		Assert.Equal(0f, center.transform.position.x);
		Assert.Equal(3.4f - 58f / 480f, atRightEdge.transform.position.x, 3);
		Assert.Equal(-3.4f + 58f / 480f, atLeftEdge.transform.position.x, 3);
	}

	[Fact]
	public void CameraOptimizerSizesTheCameraForTheScreenHeight()
	{
		Camera camera = new GameObject("Camera", typeof(Camera), typeof(CameraOptimizer)).GetComponent<Camera>();
		Frames(1);
		// With the screen height of 1920, the optimizer is expected to set an orthographic size of
		// 15.04 on its first frame.
		Assert.Equal(15.04f, camera.orthographicSize, 3);

		// Screen.height is shared by every test, so the finally block restores 1920 even when the
		// assert fails.
		Screen.height = 2048;
		try
		{
			Camera tall = new GameObject("Tall", typeof(Camera), typeof(CameraOptimizer)).GetComponent<Camera>();
			Frames(1);
			Assert.Equal(10.24f, tall.orthographicSize, 3);
		}
		finally
		{
			Screen.height = 1920;
		}
	}

	[Fact]
	public void FPSDisplayShowsTheFrameTime()
	{
		GameObject go = new GameObject("FPS", typeof(Text), typeof(FPSDisplay));
		Frames(120);
		// After two seconds of 1/60 s frames, 1000/60 rounds to 16.7 ms, shown next to 60 fps.
		Assert.Equal("16.7 ms (60 fps)", go.GetComponent<Text>().text);
	}

	[Fact]
	public void YoutubeButtonOpensTheChannel()
	{
		GameObject go = Inactive("YoutubeButton", typeof(Button), typeof(YoutubeButton));
		go.GetComponent<YoutubeButton>().button = go.GetComponent<Button>();
		go.SetActive(true);

		go.GetComponent<Button>().onClick.Invoke();

		// Exactly one link is recorded, so one click opens the channel once.
		Assert.Equal(new[] { "https://youtube.com/c/examplechannel" }, Host.OpenedURLs);
	}

	[Fact]
	public void UnixTimeCountsSecondsSinceTheEpoch()
	{
		long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// Now is bracketed by readings taken just before and just after the call, since the second
		// can tick over between them.
		long now = UnixTime.getInstance().Now();
		Assert.InRange(now, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		// 86400 seconds is exactly one day after the epoch, and the comparison is made in UTC.
		Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), UnixTime.getInstance().toDateTime(86400).ToUniversalTime());
		// Direct construction throws, so getInstance is the way to obtain a UnixTime.
		Assert.Throws<ApplicationException>(() => new UnixTime());
	}

	[Fact]
	public void Vector3SerializableKeepsTheVector()
	{
		Vector3 v = new Vector3(1.5f, -2f, 3.25f);
		Assert.Equal(v, new Vector3Serializable(v).ToVector3());
		// The parameterless constructor yields the zero vector.
		Assert.Equal(Vector3.zero, new Vector3Serializable().ToVector3());
	}

	[Fact]
	public void RectTransformExtensionMeasuresInWorldUnits()
	{
		new GameObject("Camera", typeof(Camera));
		RectTransform rt = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
		rt.sizeDelta = new Vector2(2f, 4f);
		foreach (Vector3 at in new[] { new Vector3(3f, 5f, 0f), new Vector3(-3f, -5f, 0f), Vector3.zero })
		{
			rt.position = at;
			// The world size stays 2 by 4 wherever the panel sits.
			Assert.Equal(new Vector2(2f, 4f), rt.GetSizeInWorldUnits());
		}
		// The asserted values fit a view edge at 5: a centred pivot puts the top off-screen
		// position at 5 + 4/2 = 7 and the bottom at -5 - 2 = -7.
		Assert.Equal(7f, rt.GetMinTopOffScreenPosition(Camera.main));
		Assert.Equal(-7f, rt.GetMinBottomOffScreenPosition(Camera.main));

		// With the pivot on the bottom edge, the whole height lies above the pivot: the top is at
		// 5 + 0 = 5 and the bottom at -5 - 4 = -9.
		rt.pivot = new Vector2(0.5f, 0f);
		Assert.Equal(5f, rt.GetMinTopOffScreenPosition(Camera.main));
		Assert.Equal(-9f, rt.GetMinBottomOffScreenPosition(Camera.main));
	}

	[Fact]
	public void CameraExtensionsGiveTheOrthographicView()
	{
		Camera camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		camera.transform.position = new Vector3(1f, 2f, -10f);
		camera.orthographicSize = 8f;

		Bounds bounds = camera.OrthographicBounds();

		Assert.Equal(new Vector3(1f, 2f, -10f), bounds.center);
		// Height is twice the orthographic size, 16, and the asserted width of 9 is that height
		// times a 9:16 aspect. Depth is zero and the centre sits at the camera.
		Assert.Equal(new Vector3(9f, 16f, 0f), bounds.size);
	}

	[Fact]
	public void Benchmark03SpawnsItsTexts()
	{
		GameObject go = Inactive("Benchmark", typeof(Benchmark03));
		go.SetActive(true);
		// Spawning happens on the first frame after activation. The default spawn type is expected
		// to make 12 TextMeshPro objects, each showing "@" at size 96, centred and yellow.
		Frames(1);
		TextMeshPro[] texts = Object.FindObjectsOfType<TextMeshPro>();
		Assert.Equal(12, texts.Length);
		Assert.All(texts, t => Assert.Equal("@ 96 Center RGBA(1.000, 1.000, 0.000, 1.000)", t.text + " " + t.fontSize + " " + t.alignment + " " + t.color));

		GameObject meshes = Inactive("Benchmark", typeof(Benchmark03));
		Benchmark03 benchmark = meshes.GetComponent<Benchmark03>();
		// SpawnType 1 switches to TextMesh objects, and NumberOfNPC sets how many. Each renderer
		// must hold the given font's own material object as its shared material.
		benchmark.SpawnType = 1;
		benchmark.NumberOfNPC = 3;
		benchmark.TheFont = new Font();
		meshes.SetActive(true);
		Frames(1);
		TextMesh[] spawned = Object.FindObjectsOfType<TextMesh>();
		Assert.Equal(3, spawned.Length);
		Assert.All(spawned, t => Assert.Same(benchmark.TheFont.material, t.GetComponent<Renderer>().sharedMaterial));
		Assert.All(spawned, t => Assert.Equal("@ 96 MiddleCenter", t.text + " " + t.fontSize + " " + t.anchor));
	}
}
