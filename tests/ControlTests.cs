/*
 * Builds each library control the way a scene holds it: an inactive object, fields set, then
 * activation. Each control is then driven with host frames, fake touches, keys and files. The list
 * tests use ListRow as the row prefab and read placement back through Along and Rows. The modal
 * tests share the canvas layout from Modal and compare the order of logged opened and closed
 * events. The sound tests read the AudioSource each Play adds. Language-dependent controls use the
 * two-language table from Languages and switch DefaultLanguage to check that they update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mitatro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// A list row as a caller of ListView hands one in: it shows the item given for its index.
public class ListRow : MonoBehaviour, IListViewRenderer
{
	/// <summary>
	/// Set by ListView when it places the row. Rows compares Index against the row's position.
	/// </summary>
	public bool IsActive { get; set; }
	public int Index { get; set; }
	/// <summary>
	/// The item ListView hands the row, which Rows reads back as the shown text.
	/// </summary>
	public object ListItemData { get; set; }
}

// The library controls, each built as a scene would hold it.
public class ControlTests : GameTest
{
	// An inactive object with the given components: set its fields, then activate it (Awake runs then).
	private static GameObject Inactive(string name, GameObject parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		// worldPositionStays is false, so the child keeps its local values under the new parent.
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// One host step of 1/60 s.
	/// </summary>
	private static void Frame() { Host.Step(1f / 60f); }

	/// <summary>
	/// Builds a ListView over twenty items with its pool, sizes and handlers set while inactive, so
	/// activation triggers the first build with every handler in place.
	/// </summary>
	private static ListView List(ListView.ELayoutDirection direction, bool invert, List<string> events)
	{
		// The factory builds rows inactive at 10 by 10. With resizeRenderers on, each row is
		// expected to end up at 100 by 100.
		Host.RegisterPrefab("Row", () => {
			GameObject row = Inactive("Row", null, typeof(RectTransform), typeof(ListRow));
			((RectTransform)row.transform).sizeDelta = new Vector2(10f, 10f);
			return row;
		});
		GameObject go = Inactive("List", null, typeof(ScrollRect), typeof(ListView));
		((RectTransform)go.transform).sizeDelta = new Vector2(400f, 400f);
		ListView list = go.GetComponent<ListView>();
		list.scroll = go.GetComponent<ScrollRect>();
		// The content rect is both the ScrollRect's content and the list's container, so moving
		// the content is what scrolls the list.
		list.scroll.content = list.container = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
		list.container.SetParent(go.transform, false);
		list.Direction = direction;
		list.invertScrolling = invert;
		// Four 100-unit rows fill the 400-unit view. Adding the two spare renderers gives the six
		// created events the test expects.
		list.renderersPool = 2;
		list.resizeRenderers = true;
		list.ItemRenderer = "Row";
		list.ItemRendererWidth = list.ItemRendererHeight = 100;
		// Twenty items of 100 give a content length of 2000.
		list.DataProvider = Enumerable.Range(0, 20).Select(i => (object)("item" + i)).ToArray();
		// Handlers are added before activation so that events from the first build are caught.
		list.OnRendererCreated += r => events.Add("created");
		list.OnReady += () => events.Add("ready");
		go.SetActive(true);
		return list;
	}

	// Where the list puts a row along its axis, and the content's offset for a scroll of s.
	private static float Along(ListView list, Vector3 p) { return list.Direction == ListView.ELayoutDirection.Horizontal ? p.x : list.invertScrolling ? p.y : -p.y; }

	// Drags the content to s, 25 units a frame, as a finger does.
	private static void Scroll(ListView list, float to)
	{
		// The current scroll is read back from the content, so Scroll can continue from wherever
		// the last call stopped.
		float s = -Along(list, list.container.localPosition);
		while (s != to)
		{
			// Steps by 25 toward the target and clamps the last step. For example, going from 250
			// to 1590 takes 54 frames, and the last one moves only 15.
			s = s < to ? Mathf.Min(s + 25f, to) : Mathf.Max(s - 25f, to);
			// Vertical content moves up for a positive scroll unless scrolling is inverted;
			// horizontal content moves left.
			list.container.localPosition = list.Direction == ListView.ELayoutDirection.Horizontal ? new Vector3(-s, 0f, 0f) : new Vector3(0f, list.invertScrolling ? -s : s, 0f);
			Frame();
		}
	}

	// The rows placed on their index's row with the item they show, then "-" for each idle row.
	private static string Rows(ListView list)
	{
		IListViewRenderer[] all = list.ListRenderers;
		// A row counts as placed only when its position along the axis is exactly its Index times
		// 100, so rows parked elsewhere count as idle.
		IEnumerable<IListViewRenderer> placed = all.Where(r => Along(list, r.gameObject.transform.localPosition) == r.Index * 100).OrderBy(r => r.Index);
		// Placed items in index order, then one "-" for each other renderer. For example, three
		// items leave three of six rows idle, giving "a b c - - -".
		return string.Join(" ", placed.Select(r => ((ListRow)r).ListItemData).Concat(Enumerable.Repeat("-", all.Length - placed.Count())));
	}

	[Theory]
	[InlineData(ListView.ELayoutDirection.Horizontal, false)]
	[InlineData(ListView.ELayoutDirection.Vertical, false)]
	[InlineData(ListView.ELayoutDirection.Vertical, true)]
	public void ListViewRecyclesItsRowsWhileScrolling(ListView.ELayoutDirection direction, bool invert)
	{
		List<string> events = new List<string>();
		ListView list = List(direction, invert, events);
		Frame();

		// Six renderers are created once, and ready fires after all of them.
		Assert.Equal("created created created created created created ready", string.Join(" ", events));
		Assert.Equal("item0 item1 item2 item3 item4 item5", Rows(list));
		Assert.All(list.ListRenderers, r => Assert.Equal(new Vector2(100f, 100f), ((RectTransform)r.gameObject.transform).sizeDelta));
		Assert.Equal(2000f, Mathf.Max(list.container.sizeDelta.x, list.container.sizeDelta.y));

		// Shrinking and then restoring the data reuses the same six renderers.
		list.DataProvider = new object[] { "a", "b", "c" };
		Frame();
		Assert.Equal("a b c - - -", Rows(list));
		list.DataProvider = Enumerable.Range(0, 20).Select(i => (object)("item" + i)).ToArray();
		Frame();
		Assert.Equal("item0 item1 item2 item3 item4 item5", Rows(list));

		// At 250 the first visible row is 250 / 100 = 2, so the rows start at item2. At 1590 the
		// first is 15, and only items 15 to 19 remain, leaving one renderer idle.
		Scroll(list, 250f);
		Assert.Equal("item2 item3 item4 item5 item6 item7", Rows(list));
		Scroll(list, 1590f);
		Assert.Equal("item15 item16 item17 item18 item19 -", Rows(list));
		Scroll(list, 50f);
		Assert.Equal("item0 item1 item2 item3 item4 -", Rows(list));
		// Still six rows after all the scrolling, so rows are recycled and never added.
		Assert.Equal(6, Object.FindObjectsOfType<ListRow>().Length);

		// New data after scrolling back fills forward from the first visible row.
		list.DataProvider = Enumerable.Range(0, 20).Select(i => (object)("new" + i)).ToArray();
		Frame();
		Assert.Equal("new0 new1 new2 new3 new4 new5", Rows(list));
		// No data: the placed rows stay and scrolling goes on without errors.
		list.DataProvider = null;
		// Console.Error is swapped for a StringWriter to catch anything logged while scrolling
		// without data.
		TextWriter was = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		Scroll(list, 250f);
		Console.SetError(was);
		Assert.Equal("", errors.ToString());
		Assert.Equal("new2 new3 new4 new5 - -", Rows(list));
	}

	[Fact]
	public void GridLayoutCentresItsChildrenInRowsOfCols()
	{
		GameObject grid = Inactive("Grid", null, typeof(RectTransform), typeof(Mitatro.GridLayout));
		for (int i = 0; i < 5; i++)
			((RectTransform)new GameObject("Cell" + i, typeof(RectTransform)).transform).SetParent(grid.transform, false);
		((RectTransform)grid.transform.GetChild(4)).sizeDelta = new Vector2(50f, 50f);
		grid.GetComponent<Mitatro.GridLayout>().cols = 3;
		grid.SetActive(true);
		Frame();

		// Cols 3 puts cells 0 to 2 on the first row at x -100, 0 and 100, with y 50. The two cells
		// left over are centred on the second row at x -50 and 50, with y -50.
		Assert.Equal("(-100.0, 50.0, 0.0) (0.0, 50.0, 0.0) (100.0, 50.0, 0.0) (-50.0, -50.0, 0.0) (50.0, -50.0, 0.0)", string.Join(" ", grid.transform.Cast<Transform>().Select(c => c.localPosition)));

		GameObject fit = Inactive("Fit", null, typeof(RectTransform), typeof(Mitatro.GridLayout));
		((RectTransform)fit.transform).sizeDelta = new Vector2(100f, 400f);
		for (int i = 0; i < 2; i++)
			new GameObject("Cell" + i, typeof(RectTransform)).transform.SetParent(fit.transform, false);
		fit.GetComponent<Mitatro.GridLayout>().cols = 3;
		// scaleToFit shrinks the cells into the 100-wide rect. The numbers fit two 100-unit cells
		// (200) scaled by 0.5, which places them at 50 × 0.5 = 25 either side of the centre.
		fit.GetComponent<Mitatro.GridLayout>().scaleToFit = true;
		fit.SetActive(true);
		Frame();

		Assert.Equal("(-25.0, 0.0, 0.0) (25.0, 0.0, 0.0)", string.Join(" ", fit.transform.Cast<Transform>().Select(c => c.localPosition)));
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), fit.transform.GetChild(0).localScale);
	}

	[Fact]
	public void VerticalLayoutStacksItsChildrenEitherWay()
	{
		GameObject column = Inactive("Column", null, typeof(RectTransform), typeof(VerticalLayout));
		foreach (float h in new[] { 50f, 30f, 20f })
		{
			RectTransform child = (RectTransform)new GameObject("Row", typeof(RectTransform)).transform;
			child.SetParent(column.transform, false);
			child.sizeDelta = new Vector2(100f, h);
			// The odd starting position shows that the layout keeps x and sets only y.
			child.localPosition = new Vector3(7f, 9f, 0f);
		}
		VerticalLayout layout = column.GetComponent<VerticalLayout>();
		layout.direction = VerticalLayout.VerticalLayoutDirection.TOP_TO_BOTTOM;
		column.SetActive(true);
		Frame();

		// TOP_TO_BOTTOM stacks the rows downward by their heights, at 0, -50 and -80. The column's
		// height becomes 50 + 30 + 20 = 100.
		Assert.Equal("(7.0, 0.0, 0.0) (7.0, -50.0, 0.0) (7.0, -80.0, 0.0)", string.Join(" ", column.transform.Cast<Transform>().Select(c => c.localPosition)));
		Assert.Equal(100f, ((RectTransform)column.transform).sizeDelta.y);

		// Setting direction lays the column out again at once; no frame runs before the assert.
		layout.direction = VerticalLayout.VerticalLayoutDirection.BOTTOM_TO_TOP;
		Assert.Equal("(7.0, 0.0, 0.0) (7.0, 50.0, 0.0) (7.0, 80.0, 0.0)", string.Join(" ", column.transform.Cast<Transform>().Select(c => c.localPosition)));
	}

	// The modal layer under a canvas, as the Landing and Game scenes hold it, and its log of events.
	private static ModalDialogueController Modal(List<string> events)
	{
		GameObject canvas = new GameObject("Canvas", typeof(Canvas));
		GameObject go = Inactive("ModalDialogue", canvas, typeof(Image), typeof(ModalDialogueController));
		ModalDialogueController modal = go.GetComponent<ModalDialogueController>();
		// The 6 by 10 container sits under the modal, and opened dialogues are expected to be
		// moved into it.
		modal.container = Inactive("Container", go, typeof(RectTransform));
		((RectTransform)modal.container.transform).sizeDelta = new Vector2(6f, 10f);
		modal.container.SetActive(true);
		go.SetActive(true);
		// A sibling added after the modal lets the tests check that opening moves the modal to the
		// front.
		new GameObject("Later").transform.SetParent(canvas.transform, false);
		modal.OnOpened += d => events.Add("opened " + d.name);
		modal.OnClosed += d => events.Add("closed " + d.name);
		return modal;
	}

	private static GameObject Dialogue(string name) { return Inactive(name, null, typeof(Image), typeof(DialogueBase)); }

	[Fact]
	public void ModalDialoguesOpenOneAtATimeFromTheQueue()
	{
		List<string> events = new List<string>();
		ModalDialogueController modal = Modal(events);
		// The modal layer stays hidden until a dialogue opens.
		Assert.False(modal.gameObject.activeSelf);
		GameObject a = Dialogue("A"), b = Dialogue("B"), c = Dialogue("C");

		modal.open(a);
		modal.open(b);
		modal.open(c);
		// Closing c while it is still queued drops it, so it never opens.
		modal.close(c);
		Frames(0.5f);
		Assert.True(modal.gameObject.activeSelf);
		// Index 1 is the last child once Later is there, so opening raised the modal above Later.
		Assert.Same(modal.gameObject, modal.transform.parent.GetChild(1).gameObject);
		Assert.Same(a, modal.CurrentDialogue);
		Assert.Same(modal.container.transform, a.transform.parent);
		Assert.Equal(Vector3.zero, modal.container.transform.localPosition);
		// The backdrop has faded in to alpha 0.5 after half a second.
		Assert.Equal(0.5f, modal.GetComponent<Image>().color.a, 3);
		Assert.False(b.activeSelf);
		// Count holds the open dialogue plus those queued, here a and b.
		Assert.Equal(2, modal.count);

		modal.close();
		Frames(1f);
		Assert.False(a.activeSelf);
		Assert.Same(b, modal.CurrentDialogue);
		modal.close();
		Frames(1f);

		Assert.Equal("opened A, closed A, opened B, closed B", string.Join(", ", events));
		Assert.False(modal.gameObject.activeSelf);
		Assert.Equal(0, modal.count);
		Assert.False(c.activeSelf);
	}

	[Fact]
	public void ForceOpenInterruptsTheOpenDialogueWhichReturnsAfterUnlessAllClose()
	{
		List<string> events = new List<string>();
		ModalDialogueController modal = Modal(events);
		GameObject a = Dialogue("A"), b = Dialogue("B"), c = Dialogue("C");
		modal.open(a);
		Frames(0.5f);
		// With isActive false, open does not queue b, so the count stays at 1.
		modal.isActive = false;
		modal.open(b);
		Assert.Equal(1, modal.count);

		// forceOpen shows c over a at once and hides a. Closing c brings a back.
		modal.open(c, forceOpen: true);
		Frames(1f);
		Assert.Same(c, modal.CurrentDialogue);
		Assert.False(a.activeSelf);
		modal.close();
		Frames(1f);

		Assert.Same(a, modal.CurrentDialogue);
		Assert.True(a.activeSelf);
		modal.open(c, forceOpen: true);
		Frames(1f);
		// The log never shows closed A: neither the interruption nor closeAll reports a closing
		// for a.
		modal.closeAll();
		Frames(1f);

		Assert.Equal("opened A, opened C, closed C, opened A, opened C, closed C", string.Join(", ", events));
		Assert.False(modal.gameObject.activeSelf);
	}

	[Fact]
	public void ForceOpenWhileTheDialogueClosesLetsItClose()
	{
		List<string> events = new List<string>();
		ModalDialogueController modal = Modal(events);
		GameObject a = Dialogue("A"), c = Dialogue("C");
		modal.open(a);
		Frames(0.5f);
		modal.close();
		// c is forced in 0.1 s into a's closing, yet a still logs closed A before opened C.
		Frames(0.1f);
		modal.open(c, forceOpen: true);
		Frames(1f);
		Assert.Same(c, modal.CurrentDialogue);
		modal.close();
		Frames(1f);

		Assert.Equal("opened A, closed A, opened C, closed C", string.Join(", ", events));
		Assert.Equal(0, modal.count);
		Assert.False(modal.gameObject.activeSelf);
	}

	[Fact]
	public void ModalDialoguesAutoCloseAndCloseAll()
	{
		List<string> events = new List<string>();
		ModalDialogueController modal = Modal(events);
		GameObject a = Dialogue("A"), b = Dialogue("B"), c = Dialogue("C");
		// The second argument makes a close by itself: it is still open after one second and gone
		// after two, with the modal hidden.
		modal.open(a, 1f);
		Frames(1f);
		Assert.True(a.activeSelf);
		Frames(1f);
		Assert.False(a.activeSelf);
		Assert.False(modal.gameObject.activeSelf);

		modal.open(a);
		modal.open(b);
		modal.open(c);
		Frames(0.5f);
		// closeAll(false) keeps the open dialogue and clears only the queue, leaving a count of 1.
		modal.closeAll(false);
		Assert.Equal(1, modal.count);
		Assert.Same(a, modal.CurrentDialogue);
		modal.open(b);
		// b is queued again and then dropped by closeAll, so it never opens.
		modal.closeAll();
		Frames(1f);

		Assert.Equal(0, modal.count);
		Assert.False(modal.gameObject.activeSelf);
		Assert.Equal("opened A, closed A, opened A, closed A", string.Join(", ", events));
	}

	[Fact]
	public void AnAutoCloseClosedEarlyLeavesTheNextDialogueOpen()
	{
		List<string> events = new List<string>();
		ModalDialogueController modal = Modal(events);
		GameObject a = Dialogue("A"), b = Dialogue("B");
		modal.open(a, 1f);
		modal.open(b);
		Frames(0.5f);
		// a is closed by hand at 0.5 s. Its one-second auto-close must not later close b.
		modal.close();
		Frames(1.5f);

		Assert.Same(b, modal.CurrentDialogue);
		Assert.True(b.activeSelf);
		Assert.Equal("opened A, closed A, opened B", string.Join(", ", events));
	}

	// The audio source that the last Play call added.
	private static AudioSource LastSource(SoundManager sound) { return sound.GetComponentsInChildren<AudioSource>().Last(); }

	[Fact]
	public void SoundManagerPlaysFadesAndStops()
	{
		SoundManager sound = new GameObject("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>();
		long click = sound.Play("Click");
		AudioSource clickSource = LastSource(sound);
		// Music is asked for volume 0.2 on the music channel. The asserted 0.15 after 1.5 s and
		// 0.2 by 2.5 s fit a linear two-second fade-in.
		long music = sound.Play("Music", true, true, 0.2f, ESoundChannel.Music);
		AudioSource musicSource = LastSource(sound);
		long later = sound.Play("Later", 44100);
		// Pop is stopped with fadeOut right after it starts, yet its source still exists 1.5 s
		// later.
		sound.Stop(sound.Play("Pop", 0, 0.05f), fadeOut: true);
		AudioSource popSource = LastSource(sound);
		Assert.True(sound.IsPlaying(click));
		Assert.True(sound.IsPlaying("Music"));
		Assert.Equal("Click", clickSource.clip.name);

		Frames(1.5f);
		Assert.False(sound.IsPlaying(click));
		// Unity's overloaded == reports a destroyed component as null, so Click's source is gone
		// by this point while Later and Pop remain.
		Assert.True(clickSource == null);
		Assert.True(sound.IsPlaying(later));
		Assert.True(popSource != null);
		Assert.True(sound.IsPlaying(music));
		Assert.Equal(0.15f, musicSource.volume, 2);

		Frames(1f);
		Assert.Equal(0.2f, musicSource.volume);
		// A fade-out from 0.2 reaches 0.1 after one second and 0 after about two, when IsPlaying
		// turns false. The source object itself is kept.
		sound.Stop(music, fadeOut: true);
		Frames(1f);
		Assert.True(sound.IsPlaying(music));
		Assert.Equal(0.1f, musicSource.volume, 2);
		Frames(1.1f);
		Assert.Equal(0f, musicSource.volume);
		Assert.False(sound.IsPlaying(music));
		Assert.True(musicSource != null);

		long jingle = sound.Play("Jingle", false, true);
		sound.Stop(jingle);
		Assert.False(sound.IsPlaying(jingle));
		// This Stop overload destroys the music source by the next frame.
		sound.Stop(music, false, true);
		Frame();
		Assert.True(musicSource == null);
		// Ids are non-zero and distinct for each Play.
		Assert.NotEqual(0L, jingle);
		Assert.NotEqual(click, jingle);
	}

	[Fact]
	public void SoundManagerMutesAChannel()
	{
		SoundManager sound = new GameObject("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>();
		sound.Play("Click", 0, 0.5f);
		AudioSource fx = LastSource(sound);
		sound.Play("Music", false, true, 0.8f, ESoundChannel.Music);
		AudioSource music = LastSource(sound);

		// Muting FX silences both the playing and the new FX sources, though IsPlaying still
		// reports them. Music keeps its 0.8.
		sound.MuteChannel(ESoundChannel.FX);
		sound.Play("Pop");
		Assert.Equal(0f, LastSource(sound).volume);
		Assert.Equal(0f, fx.volume);
		Assert.Equal(0.8f, music.volume);
		Assert.True(sound.IsPlaying("Pop"));

		// Unmuting restores each source's own volume: 0.5 for Click and 1 for Pop.
		sound.MuteChannel(ESoundChannel.FX, false);
		Assert.Equal(0.5f, fx.volume);
		Assert.Equal(1f, LastSource(sound).volume);

		sound.Play("Intro", true, true, 1f, ESoundChannel.Music);
		AudioSource intro = LastSource(sound);
		Frames(1f);
		// Muting music holds both new and fading-in music at 0. A fade-out on a muted source stops
		// it at once.
		sound.MuteChannel(ESoundChannel.Music);
		long theme = sound.Play("Theme", true, true, 1f, ESoundChannel.Music);
		Frames(1f);
		Assert.Equal(0f, LastSource(sound).volume);
		Assert.Equal(0f, intro.volume);
		sound.Stop(theme, fadeOut: true);
		Assert.False(sound.IsPlaying(theme));
	}

	[Fact]
	public void ButtonSoundPlaysOnClick()
	{
		new GameObject("SoundManager", typeof(SoundManager));
		GameObject go = Inactive("Button", null, typeof(ButtonSound));
		// Sound is set before activation. The Button read below is not added by the test, so
		// ButtonSound must bring it.
		go.GetComponent<ButtonSound>().Sound = "Click";
		go.SetActive(true);
		Frame();
		// Nothing plays until the button is clicked.
		Assert.False(SoundManager.instance.IsPlaying("Click"));

		go.GetComponent<Button>().onClick.Invoke();

		Assert.True(SoundManager.instance.IsPlaying("Click"));
	}

	[Fact]
	public void TouchDetectorReportsTouchesOnCollidersAndEscape()
	{
		new GameObject("Camera", typeof(Camera));
		GameObject box = new GameObject("Box", typeof(BoxCollider2D));
		box.transform.position = new Vector3(1f, 2f, 0f);
		new GameObject("TouchDetector", typeof(TouchDetector));
		List<string> seen = new List<string>();
		TouchDetector.OnTouchBegan += go => seen.Add("began " + go.name);
		TouchDetector.OnTouchMoved += go => seen.Add("moved " + go.name);
		TouchDetector.OnTouchEnded += go => seen.Add("ended " + go.name);
		TouchDetector.OnTouchCanceled += go => seen.Add("canceled " + go.name);
		TouchDetector.OnKeyEscape += () => seen.Add("escape");
		// The box's screen point, so each fake touch lands on the collider.
		Vector3 on = Camera.main.WorldToScreenPoint(box.transform.position);
		TouchDetector detector = TouchDetector.Instance;
		Assert.False(detector.ActiveInput);

		// One touch per frame through each phase. Stationary raises no event, and the other phases
		// each report Box.
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary, TouchPhase.Ended, TouchPhase.Canceled })
		{
			Input.touches.Clear();
			Input.touches.Add(new Touch { position = on, phase = phase });
			Frame();
		}
		Assert.True(detector.ActiveInput);
		Assert.False(detector.IsTouchingUI);
		// A touch at the screen origin misses the box and adds nothing to the log.
		Input.touches[0] = new Touch { position = Vector2.zero, phase = TouchPhase.Began };
		Frame();
		Input.touches.Clear();
		// The mouse is held for two frames and then released, and only ended Box is expected from
		// it.
		Input.mouseButton = true;
		Input.mousePosition = on;
		Frame();
		Frame();
		Assert.True(detector.ActiveInput);
		Input.mouseButton = false;
		Frame();
		// Escape is held for two frames, and the log expects a single escape event.
		Input.keys.Add(KeyCode.Escape);
		Frame();
		Frame();

		Assert.Equal("began Box, moved Box, ended Box, canceled Box, ended Box, escape", string.Join(", ", seen));
	}

	[Fact]
	public void TouchDetectorIsMadeOnDemandAndKeptSingle()
	{
		// Reading Instance with no detector in the scene creates one named TouchDetector.
		TouchDetector made = TouchDetector.Instance;
		Assert.Equal("TouchDetector", made.name);
		GameObject second = new GameObject("Second", typeof(TouchDetector));
		Frame();

		// A second detector destroys itself within a frame, and Instance is unchanged.
		Assert.True(second == null);
		Assert.Same(made, TouchDetector.Instance);
	}

	[Fact]
	public void AssetLoaderReportsProgressThenLoadedOrError()
	{
		// The loader takes a component on a live object; a ListRow is used here.
		AssetLoader loader = new AssetLoader(new GameObject("Loader", typeof(ListRow)).GetComponent<ListRow>());
		List<string> seen = new List<string>();
		loader.OnProgress += w => seen.Add("progress");
		// Logs the first ten characters of the loaded text, so the config file is expected to
		// start with <gameData>.
		loader.OnLoaded += w => seen.Add("loaded " + w.text.Substring(0, 10));
		loader.OnError += w => seen.Add("error");

		loader.loadAsset("file://" + Path.Combine(StreamingAssets, "config.xml"));
		Frames(0.1f);
		loader.loadAsset("file://" + Path.Combine(StreamingAssets, "missing.xml"));
		Frames(0.1f);
		// Cancelling right after the load starts still logs progress but neither loaded nor error.
		loader.loadAsset("file://" + Path.Combine(StreamingAssets, "config.xml"));
		loader.cancelLoading();
		Frames(0.1f);

		Assert.Equal("progress, loaded <gameData>, error, progress", string.Join(", ", seen));
	}

	private static NativeImage Picture(string path, bool cache)
	{
		GameObject go = Inactive("Picture", null, typeof(NativeImage));
		NativeImage image = go.GetComponent<NativeImage>();
		image.StreamingPath = path;
		image.Cache = cache;
		go.SetActive(true);
		return image;
	}

	[Fact]
	public void NativeImageLoadsFromStreamingAssetsAndCaches()
	{
		NativeImage first = Picture("PopUp.png", true);
		// Until loaded, the image has no sprite and is fully transparent. After 0.1 s it shows the
		// 200-wide sprite, fully opaque.
		Assert.Null(first.sprite);
		Assert.Equal(0f, first.color.a);
		Frames(0.1f);
		Assert.Equal(200f, first.sprite.rect.width);
		Assert.Equal(1f, first.color.a);

		// A second image for the same path takes the cached sprite at once, even with its own
		// Cache off.
		NativeImage cached = Picture("PopUp.png", false);
		Assert.Same(first.sprite, cached.sprite);
		Assert.Equal(1f, cached.color.a);
		// Destroying another user of the cached sprite must leave the sprite in place for the
		// first image.
		Object.Destroy(cached.gameObject);
		Frames(0.1f);
		Assert.True(first.sprite != null);

		NativeImage own = Picture("Logo.png", false);
		Frames(0.1f);
		// Without caching, two loads of the same path give two separate sprites.
		NativeImage again = Picture("Logo.png", false);
		Frames(0.1f);
		Assert.NotNull(own.sprite);
		Assert.NotSame(own.sprite, again.sprite);
	}

	[Fact]
	public void UIBlockerCoversTheCanvasWhileBlocking()
	{
		GameObject canvas = new GameObject("Canvas", typeof(Canvas));
		GameObject go = Inactive("UIBlocker", canvas, typeof(Image), typeof(UIBlocker));
		go.SetActive(true);
		new GameObject("Menu").transform.SetParent(canvas.transform, false);
		// The blocker hides itself on wake and shows only while BlockUI(true) holds.
		Assert.False(go.activeSelf);

		UIBlocker.Instance.BlockUI(true);
		Assert.True(go.activeSelf);
		// Blocking moves it to the last sibling, and it stays last each frame as siblings are
		// added, reaching index 2 after Dialogue joins.
		Assert.Equal(1, go.transform.GetSiblingIndex());
		new GameObject("Dialogue").transform.SetParent(canvas.transform, false);
		Frame();
		Assert.Equal(2, go.transform.GetSiblingIndex());

		UIBlocker.Instance.BlockUI(false);
		Assert.False(go.activeSelf);
		// As with TouchDetector, a second UIBlocker destroys itself and Instance keeps the first.
		GameObject second = new GameObject("Second", typeof(UIBlocker));
		Frame();
		Assert.True(second == null);
		Assert.Same(go.GetComponent<UIBlocker>(), UIBlocker.Instance);
	}

	private static void Languages()
	{
		TranslationManager manager = TranslationManager.Instance;
		// Two languages and two keys, each key translated into both languages.
		manager.AddLanguages(new[] { new Language { code = "en", name = "English" }, new Language { code = "de", name = "German" } });
		manager.AddTranslations(new[] {
			new Translation { key = "_on", languageCode = "en", content = "On" },
			new Translation { key = "_on", languageCode = "de", content = "An" },
			new Translation { key = "_off", languageCode = "en", content = "Off" },
			new Translation { key = "_off", languageCode = "de", content = "Aus" },
		});
		manager.DefaultLanguage = manager.GetLanguage("en");
	}

	[Fact]
	public void ToggleTextButtonFollowsItsStateAndTheLanguage()
	{
		Languages();
		GameObject go = Inactive("Toggle", null, typeof(Button), typeof(TextMeshProUGUI), typeof(ToggleTextButton));
		ToggleTextButton toggle = go.GetComponent<ToggleTextButton>();
		// The fields link the toggle to components on its own object. OnText and OffText are
		// translation keys because UseTranslationManager is on.
		toggle.button = go.GetComponent<Button>();
		toggle.textMesh = go.GetComponent<TextMeshProUGUI>();
		toggle.UseTranslationManager = true;
		toggle.OnText = "_on";
		toggle.OffText = "_off";
		toggle.TMMaterialOn = "Glow";
		toggle.TMMaterialOff = "Plain";
		int clicks = 0;
		toggle.ON_CLICK += t => clicks++;
		go.SetActive(true);
		Frame();
		// The toggle starts on, showing the translated on text and the Glow material.
		Assert.Equal("On", toggle.textMesh.text);
		Assert.Equal("Glow", toggle.textMesh.fontMaterial.name);

		// One click flips Condition to false, swaps the text and material, and raises ON_CLICK
		// once.
		toggle.button.onClick.Invoke();
		Assert.False(toggle.Condition);
		Assert.Equal("Off", toggle.textMesh.text);
		Assert.Equal("Plain", toggle.textMesh.fontMaterial.name);
		Assert.Equal(1, clicks);

		// Switching the language re-renders the current off text as Aus without a click.
		TranslationManager.Instance.DefaultLanguage = TranslationManager.Instance.GetLanguage("de");
		Assert.Equal("Aus", toggle.textMesh.text);
	}

	[Fact]
	public void ToggleSpriteButtonShowsItsState()
	{
		GameObject go = Inactive("Toggle", null, typeof(ToggleSpriteButton));
		ToggleSpriteButton toggle = go.GetComponent<ToggleSpriteButton>();
		// Button and Image are read without being added, so ToggleSpriteButton is expected to
		// bring them.
		toggle.button = go.GetComponent<Button>();
		toggle.background = go.GetComponent<Image>();
		toggle.OnSprite = Resources.Load<Sprite>("BTN_On");
		toggle.OffSprite = Resources.Load<Sprite>("BTN_Off");
		List<bool> seen = new List<bool>();
		toggle.ON_CLICK += t => seen.Add(t.Condition);
		go.SetActive(true);

		toggle.button.onClick.Invoke();
		Assert.Same(toggle.OffSprite, toggle.background.sprite);
		toggle.button.onClick.Invoke();
		Assert.Same(toggle.OnSprite, toggle.background.sprite);
		// The first click reports false and the second true, so the toggle starts on.
		Assert.Equal(new[] { false, true }, seen);
	}

	[Fact]
	public void TranslatedTextFollowsTheLanguage()
	{
		Languages();
		GameObject text = Inactive("Text", null, typeof(Text), typeof(TranslatedText));
		GameObject mesh = Inactive("Mesh", null, typeof(TextMeshProUGUI), typeof(TranslatedText));
		text.GetComponent<TranslatedText>().TranslationKey = mesh.GetComponent<TranslatedText>().TranslationKey = "_on";
		text.SetActive(true);
		mesh.SetActive(true);
		// Both the UI Text and the TextMeshPro variant are filled on activation, and both follow a
		// language change without any frame step.
		Assert.Equal("On", text.GetComponent<Text>().text);
		Assert.Equal("On", mesh.GetComponent<TextMeshProUGUI>().text);

		TranslationManager.Instance.DefaultLanguage = TranslationManager.Instance.GetLanguage("de");

		Assert.Equal("An", text.GetComponent<Text>().text);
		Assert.Equal("An", mesh.GetComponent<TextMeshProUGUI>().text);
	}
}
