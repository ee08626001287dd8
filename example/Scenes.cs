// The host's part: the scenes Entry, Landing and Game and the prefabs that the game loads from
// Resources, built as the editor's scene and prefab files hold them. Every object is built inactive,
// wired, then activated, so each Awake finds its fields set. Canvases are laid out in world units
// of the scene's camera (a camera-space canvas), as the stand-in composes positions only.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mitatro;

/// <summary>
/// Holds the builders that Register hands to Host by name. Scene builders create roots and activate
/// them at the end. Prefab builders return their root still inactive, since Obj deactivates every
/// root it makes.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Each call only passes a builder delegate; no object is made until that delegate is invoked.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("Entry", Entry);
		Host.RegisterScene("Landing", Landing);
		Host.RegisterScene("Game", Game);
		Host.RegisterPrefab("ThemeTemplate", ThemeTemplate);
		// Wires the renderer's Sprite field to the SpriteRenderer on its own object before
		// anything wakes.
		Host.RegisterPrefab("ThemeObjectRenderer", () => {
			GameObject go = Obj("ThemeObjectRenderer", null, 0f, 0f, typeof(SpriteRenderer), typeof(ThemeObjectRenderer));
			go.GetComponent<ThemeObjectRenderer>().Sprite = go.GetComponent<SpriteRenderer>();
			return go;
		});
		Host.RegisterPrefab("Smighty", Smighty);
		// Falling pairs each collider type with its matching collider component and behaviour:
		// FREEZE with FreezingCollider and IceCube, KILL with KillerCollider and Anvil.
		Host.RegisterPrefab("IceCube", () => Falling("IceCube", ObjectsCollider.ColliderType.FREEZE, typeof(FreezingCollider), typeof(IceCube)));
		Host.RegisterPrefab("Killer", () => Falling("Killer", ObjectsCollider.ColliderType.KILL, typeof(KillerCollider), typeof(Anvil)));
		// A foreach variable is fresh in each iteration, so each lambda names its own effect
		// rather than the last one.
		foreach (string effect in new[] { "GoldenSmightyFallingEffect", "ConnectedSmightyEffect", "ConnectedGoldenSmightyEffect", "BouncedOfSmightyEffect", "FreezeSmightyEffect", "StackAttackParticleEffect" })
			Host.RegisterPrefab(effect, () => Obj(effect, null, 0f, 0f, typeof(ParticleSystem)));
		Host.RegisterPrefab("ScoreParticle", () => Obj("ScoreParticle", null, 0f, 0f, typeof(Text)));
		Host.RegisterPrefab("StackAttackHeader", () => {
			// The header sits 5 units above the origin, and its translation key is set while the
			// root is still inactive.
			GameObject go = Obj("StackAttackHeader", null, 0f, 5f, typeof(TextMeshProUGUI), typeof(TranslatedText), typeof(FlashingText));
			go.GetComponent<TranslatedText>().TranslationKey = "_stackAttack";
			return go;
		});
		Host.RegisterPrefab("TouchTutorial", () => Tutorial("TouchTutorial", "Hand", typeof(TutorialTouchAnimation)));
		Host.RegisterPrefab("TiltTutorial", () => Tutorial("TiltTutorial", "Phone", typeof(WigglingTransform)));
		// Yes sits one unit left of centre and No one unit right, both one unit below the centre;
		// RemoveAdsDialogue uses the same layout.
		Host.RegisterPrefab("QuitGameDialogue", () => {
			GameObject go = Dialogue("QuitGameDialogue", "_quitQuestion", out QuitGameDialogue d);
			d.YesButton = Btn(go, "YesButton", "_yes", -1f, -1f);
			d.NoButton = Btn(go, "NoButton", "_no", 1f, -1f);
			return go;
		});
		Host.RegisterPrefab("RemoveAdsDialogue", () => {
			GameObject go = Dialogue("RemoveAdsDialogue", "_removeAdsQuestion", out RemoveAdsDialogue d);
			d.YesButton = Btn(go, "YesButton", "_yes", -1f, -1f);
			d.NoButton = Btn(go, "NoButton", "_no", 1f, -1f);
			return go;
		});
		// Resume, Restart and Quit are stacked one unit apart, from 0.5 down to -1.5.
		Host.RegisterPrefab("GamePauseDialogue", () => {
			GameObject go = Dialogue("GamePauseDialogue", "_paused", out GamePauseDialogue d);
			d.ResumeButton = Btn(go, "ResumeButton", "_resume", 0f, 0.5f);
			d.RestartButton = Btn(go, "RestartButton", "_restart", 0f, -0.5f);
			d.QuitButton = Btn(go, "QuitButton", "_home", 0f, -1.5f);
			return go;
		});
		Host.RegisterPrefab("AndroidGameServicesDialogue", () => {
			GameObject go = Dialogue("AndroidGameServicesDialogue", "_googlePlayLabel", out AndroidGameServicesDialogue d);
			d.LeaderboardButton = Btn(go, "LeaderboardButton", "_leaderboard", 0f, 0f);
			d.AchievementsButton = Btn(go, "AchievementsButton", "_achievements", 0f, -1f);
			return go;
		});
		// Only the online variant gets a ContinueButton and its Price label; see GameOver.
		Host.RegisterPrefab("GameOverDialogueOnline", () => GameOver("GameOverDialogueOnline", true));
		Host.RegisterPrefab("GameOverDialogueOffline", () => GameOver("GameOverDialogueOffline", false));
	}

	// An object under parent (or an inactive root when parent is null) at local (x, y).
	static GameObject Obj(string name, GameObject parent, float x, float y, params Type[] types)
	{
		// A root is deactivated before any component is added, so no Awake runs until Activate. A
		// child stays inactive in the hierarchy under its inactive root.
		GameObject go = new GameObject(name);
		if (parent == null)
			go.SetActive(false);
		else
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		// Components are added in the order given. Later ones can find earlier ones through
		// GetComponent, as Btn's Button finds its Image.
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Roots wake in the order passed, so each scene lists its controller last, after the camera
	/// and canvas it may look up.
	/// </summary>
	static void Activate(params GameObject[] roots)
	{
		foreach (GameObject go in roots)
			go.SetActive(true);
	}

	static TextMeshProUGUI Label(GameObject parent, string name, string key, float x = 0f, float y = 0f)
	{
		GameObject go = Obj(name, parent, x, y, typeof(TextMeshProUGUI));
		// With a null key no TranslatedText is added, and the text stays empty unless other code
		// sets it.
		if (key != null)
			go.AddComponent<TranslatedText>().TranslationKey = key;
		return go.GetComponent<TextMeshProUGUI>();
	}

	static Button Btn(GameObject parent, string name, string key, float x, float y)
	{
		// The button's name is what Program's Click matches (NAME or PARENT/NAME). For example,
		// the three BackButtons differ only by parent: Themes/BackButton, Settings/BackButton,
		// Languages/BackButton.
		GameObject go = Obj(name, parent, x, y, typeof(Image), typeof(Button));
		if (key != null)
			Label(go, "Label", key);
		return go.GetComponent<Button>();
	}

	static ToggleSpriteButton Toggle(GameObject parent, string name, float x, float y)
	{
		// The button has no label, and its Image doubles as the toggle's background.
		// Resources.Load returns null for a missing sprite name.
		Button b = Btn(parent, name, null, x, y);
		ToggleSpriteButton t = b.gameObject.AddComponent<ToggleSpriteButton>();
		t.button = b;
		t.background = b.GetComponent<Image>();
		t.OnSprite = Resources.Load<Sprite>("BTN_On");
		t.OffSprite = Resources.Load<Sprite>("BTN_Off");
		return t;
	}

	static ToggleTextButton TextToggle(GameObject host, Button button, TextMeshProUGUI text, string on, string off)
	{
		ToggleTextButton t = host.AddComponent<ToggleTextButton>();
		t.button = button;
		t.textMesh = text;
		// on and off are given as keys such as _on/_off and _tilt/_touch, as every caller passes
		// them.
		t.UseTranslationManager = true;
		t.OnText = on;
		t.OffText = off;
		return t;
	}

	// The On/Off text that follows a sprite toggle, clicked through the same button.
	static ToggleTextButton OnOff(ToggleSpriteButton toggle)
	{
		// The label carries no translation key; its text comes only from the toggle's
		// OnText/OffText.
		TextMeshProUGUI label = Label(toggle.gameObject, "Label", null);
		// The text toggle listens to the same button as the sprite toggle, so a single click flips
		// both.
		return TextToggle(label.gameObject, toggle.button, label, "_on", "_off");
	}

	// A menu screen that slides in from (and out to) side * 8 units.
	static GameObject Page(string name, GameObject canvas, float side, Type screen)
	{
		// The page starts at side * 8 and its Transition both starts from and ends at that point.
		// It therefore enters and leaves on the same side: MainMenu on the left at -8, the other
		// pages on the right at +8.
		GameObject go = Obj(name, canvas, side * 8f, 0f, typeof(Transition), typeof(TransitionManager), screen);
		Transition t = go.GetComponent<Transition>();
		t.StartFromPosition = t.EndToPosition = new Vector3(side * 8f, 0f, 0f);
		// At 1/60 s per frame, 0.5 s is 30 frames of sliding.
		t.Duration = 0.5f;
		go.GetComponent<TransitionManager>().Transitions = new[] { t };
		return go;
	}

	// The modal dialogue layer (covering a view of w x h) and the UI blocker, last under the canvas.
	static void Overlays(GameObject canvas, float w, float h)
	{
		// These two are made after every other canvas child, so they are the last siblings and
		// draw over the buttons; their Images then catch the pointer.
		GameObject modal = Obj("ModalDialogue", canvas, 0f, 0f, typeof(Image), typeof(ModalDialogueController));
		GameObject container = Obj("Container", modal, 0f, 0f, typeof(RectTransform));
		((RectTransform)container.transform).sizeDelta = new Vector2(w, h);
		modal.GetComponent<ModalDialogueController>().container = container;
		Obj("UIBlocker", canvas, 0f, 0f, typeof(Image), typeof(UIBlocker));
	}

	/// <summary>
	/// Entry wires the logo transition to EntryController, then activates the controller after the
	/// camera, canvas, sound, analytics and touch objects.
	/// </summary>
	static void Entry()
	{
		GameObject cam = Obj("Main Camera", null, 0f, 0f, typeof(Camera));
		GameObject canvas = Obj("Canvas", null, 0f, 0f, typeof(Canvas));
		// The logo starts at y 10, and its transition runs from y 10 to y -10.
		GameObject logo = Obj("Logo", canvas, 0f, 10f, typeof(NativeImage), typeof(Transition));
		logo.GetComponent<NativeImage>().StreamingPath = "Logo.png";
		Transition t = logo.GetComponent<Transition>();
		t.StartFromPosition = new Vector3(0f, 10f, 0f);
		t.EndToPosition = new Vector3(0f, -10f, 0f);
		GameObject entry = Obj("EntryController", null, 0f, 0f, typeof(EntryController));
		entry.GetComponent<EntryController>().LogoTransition = t;
		GameObject analytics = Obj("GoogleAnalytics", null, 0f, 0f, typeof(GoogleAnalyticsV4), typeof(GoogleAnalyticsSingletone));
		GameObject sound = Obj("SoundManager", null, 0f, 0f, typeof(SoundManager));
		GameObject touch = Obj("TouchDetector", null, 0f, 0f, typeof(TouchDetector));
		Activate(cam, canvas, sound, analytics, touch, entry);
	}

	static void Landing()
	{
		GameObject cam = Obj("Main Camera", null, 0f, 0f, typeof(Camera));
		GameObject canvas = Obj("Canvas", null, 0f, 0f, typeof(Canvas));
		// The controller is its own root, so building and wiring every page before Activate lets
		// its Awake see all of its fields set.
		LandingController lc = Obj("LandingController", null, 0f, 0f, typeof(LandingController)).GetComponent<LandingController>();
		NativeImage background = Obj("Background", canvas, 0f, 0f, typeof(NativeImage)).GetComponent<NativeImage>();
		background.StreamingPath = "MainMenu.png";
		lc.Background = background;

		GameObject main = Page("MainMenu", canvas, -1f, typeof(MainMenuScreen));
		lc.MainMenu = main.GetComponent<MainMenuScreen>();
		lc.PlayButton = Btn(main, "PlayButton", "_play", 0f, 1.5f);
		lc.ThemeButton = Btn(main, "ThemeButton", "_themes", 0f, 0.5f);
		lc.SettingsButton = Btn(main, "SettingsButton", "_settings", 0f, -0.5f);
		lc.MoreGamesButton = Btn(main, "MoreGamesButton", "_moreGames", 0f, -1.5f);
		lc.NoAdsButton = Btn(main, "NoAdsButton", "_removeAds", 0f, -2.5f);

		GameObject themes = Page("Themes", canvas, 1f, typeof(ThemesScreen));
		ThemesScreen ts = lc.Themes = themes.GetComponent<ThemesScreen>();
		ts.transitionManager = themes.GetComponent<TransitionManager>();
		Label(themes, "Title", "_themes", 0f, 4f);
		// The two theme items are 3 units apart, at y 2 and y -1.
		ts.ThemeItems = new[] { ThemeItem(themes, "ThemeItem1", 2f), ThemeItem(themes, "ThemeItem2", -1f) };
		ts.BackButton = Btn(themes, "BackButton", "_back", 0f, -4.3f);

		GameObject settings = Page("Settings", canvas, 1f, typeof(SettingsScreen));
		SettingsScreen ss = lc.Settings = settings.GetComponent<SettingsScreen>();
		Label(settings, "Title", "_settings", 0f, 4.2f);
		// Each settings row has its label at x -1.2 and its control at x 1.5, and the rows step
		// down by 0.8: 3, 2.2, 1.4, 0.6, -0.2.
		Label(settings, "MusicLabel", "_music", -1.2f, 3f);
		ss.MusicButton = Toggle(settings, "MusicButton", 1.5f, 3f);
		ss.MusicTextButton = OnOff(ss.MusicButton);
		Label(settings, "FxLabel", "_soundEffects", -1.2f, 2.2f);
		ss.FxButton = Toggle(settings, "FxButton", 1.5f, 2.2f);
		ss.FxTextButton = OnOff(ss.FxButton);
		Label(settings, "NotificationsLabel", "_notifications", -1.2f, 1.4f);
		ss.PushNotificationsButton = Toggle(settings, "PushNotificationsButton", 1.5f, 1.4f);
		Label(settings, "ControlsLabel", "_controls", -1.2f, 0.6f);
		Button controls = Btn(settings, "ControlsButton", null, 1.5f, 0.6f);
		// Controls has no sprite toggle; a text toggle switching between _tilt and _touch sits on
		// the button itself.
		ss.ControlsButton = TextToggle(controls.gameObject, controls, Label(controls.gameObject, "Label", null), "_tilt", "_touch");
		Label(settings, "LanguageLabel", "_language", -1.2f, -0.2f);
		ss.LanguageButton = Btn(settings, "LanguageButton", null, 1.5f, -0.2f);
		Label(ss.LanguageButton.gameObject, "Label", null);
		ss.GameCenterButton = Btn(settings, "GameCenterButton", null, 0f, -1.2f);
		// Label returns the TMP text, so the TranslatedText is fetched from the same object.
		ss.GameCenterLabel = Label(ss.GameCenterButton.gameObject, "Label", "_googlePlayLabel").GetComponent<TranslatedText>();
		// RestoreButton is nested under an extra Restore object at y -2, so Click addresses it as
		// Restore/RestoreButton.
		ss.RestoreButton = Btn(Obj("Restore", settings, 0f, -2f), "RestoreButton", null, 0f, 0f);
		ss.TermsOfUseButton = Btn(settings, "TermsOfUseButton", "_termsOfUse", 0f, -2.8f);
		ss.PrivacyPolicyButton = Btn(settings, "PrivacyPolicyButton", "_privacyPolicy", 0f, -3.5f);
		ss.BackButton = Btn(settings, "BackButton", "_back", 0f, -4.3f);

		GameObject languages = Page("Languages", canvas, 1f, typeof(LanguagesScreen));
		LanguagesScreen ls = lc.Languages = languages.GetComponent<LanguagesScreen>();
		Label(languages, "Title", "_languages", 0f, 4f);
		ls.LanguageButtons = new ToggleSpriteButton[2];
		for (int i = 0; i < ls.LanguageButtons.Length; i++)
		{
			// 1f - i places LanguageButton1 at y 1 and LanguageButton2 at y 0.
			ls.LanguageButtons[i] = Toggle(languages, "LanguageButton" + (i + 1), 0f, 1f - i);
			Label(ls.LanguageButtons[i].gameObject, "Label", null);
		}
		ls.BackButton = Btn(languages, "BackButton", "_back", 0f, -4.3f);

		Overlays(canvas, 5.625f, 10f);
		// Only three roots are activated here; every page and overlay wakes with the canvas.
		Activate(cam, canvas, lc.gameObject);
	}

	/// <summary>
	/// Background is made before SelectionButton, so the button is the later sibling. BuyButton and
	/// SelectedText share the local point (1, -0.6).
	/// </summary>
	static ThemeItemRenderer ThemeItem(GameObject parent, string name, float y)
	{
		GameObject go = Obj(name, parent, 0f, y, typeof(ThemeItemRenderer));
		ThemeItemRenderer r = go.GetComponent<ThemeItemRenderer>();
		r.Background = Obj("Background", go, 0f, 0f, typeof(NativeImage)).GetComponent<NativeImage>();
		r.SelectionButton = Btn(go, "SelectionButton", null, 0f, 0f);
		r.Thumbnail = Obj("Thumbnail", go, -1.5f, 0f, typeof(NativeImage)).GetComponent<NativeImage>();
		r.Header = Label(go, "Header", null, 0.5f, 0.8f);
		r.BuyButton = Btn(go, "BuyButton", null, 1f, -0.6f);
		r.Price = Label(r.BuyButton.gameObject, "Price", null);
		r.SelectedIcon = Obj("SelectedIcon", go, 1.8f, 0.8f, typeof(Image)).GetComponent<Image>();
		// SelectedText is a legacy Text rather than TMP, unlike Header and Price.
		GameObject selected = Obj("SelectedText", go, 1f, -0.6f, typeof(Text), typeof(TranslatedText));
		selected.GetComponent<TranslatedText>().TranslationKey = "_selected";
		r.SelectedText = selected.GetComponent<Text>();
		return r;
	}

	static void Game()
	{
		GameObject cam = Obj("Main Camera", null, 0f, 0f, typeof(Camera), typeof(CameraOptimizer));
		// An orthographic size of 10.24 gives a view 20.48 units tall, which is the height later
		// passed to Overlays.
		cam.GetComponent<Camera>().orthographicSize = 10.24f;
		GameObject canvas = Obj("Canvas", null, 0f, 0f, typeof(Canvas));
		Obj("ScoreDisplay", canvas, 0f, 9f, typeof(Text), typeof(ScoreDisplay)).GetComponent<Text>().text = "0";
		LivesDisplay lives = Obj("LivesDisplay", canvas, -4.5f, 9f, typeof(LivesDisplay)).GetComponent<LivesDisplay>();
		lives.Lives = new Image[3];
		for (int i = 0; i < lives.Lives.Length; i++)
		{
			// Life icons sit at local x 0, 1 and 2 under the display at -4.5, so their world x is
			// -4.5, -3.5 and -2.5. Each icon has a Particles child.
			lives.Lives[i] = Obj("Life" + (i + 1), lives.gameObject, i, 0f, typeof(Image)).GetComponent<Image>();
			Obj("Particles", lives.Lives[i].gameObject, 0f, 0f, typeof(ParticleSystem));
		}
		lives.LifeIcon = Resources.Load<Sprite>("ICO_Life");
		lives.KillIcon = Resources.Load<Sprite>("ICO_Kill");
		GameController gc = Obj("GameController", null, 0f, 0f, typeof(GameController)).GetComponent<GameController>();
		gc.UICanvas = canvas.GetComponent<Canvas>();
		// The pause button at (4.5, 9) mirrors the lives display at (-4.5, 9), level with the
		// score.
		gc.PauseButton = Btn(canvas, "PauseButton", null, 4.5f, 9f);
		gc.CountDownText = Label(canvas, "CountDownText", null, 0f, 2f);
		Overlays(canvas, 11.52f, 20.48f);
		Activate(cam, canvas, gc.gameObject);
	}

	static GameObject ThemeTemplate()
	{
		// Renderer, spawner and stack share one root, so the stack's Spawner is the spawner on its
		// own object.
		GameObject go = Obj("ThemeTemplate", null, 0f, 0f, typeof(ThemeRenderer), typeof(SmightySpawner), typeof(SmightyStack));
		ThemeRenderer theme = go.GetComponent<ThemeRenderer>();
		SmightyStack stack = go.GetComponent<SmightyStack>();
		stack.Spawner = go.GetComponent<SmightySpawner>();
		stack.Spawner.Rules = new SpawningRules { stackMaxSize = 5, spawnSpeedMin = 1.6f, spawnSpeedMax = 2.2f, gravityMin = 0.25f, gravityMax = 0.35f,
			spawnFreezeMin = 6, spawnFreezeMax = 10, spawnKillMin = 8, spawnKillMax = 12, spawnKillQuantityMin = 1, spawnKillQuantityMax = 2,
			killGravityMin = 0.3f, killGravityMax = 0.4f, goldenSmightyMin = 10, goldenSmightyMax = 16 };
		stack.StackHeight = 7;
		stack.KillForce = 3;
		theme.Stack = stack;
		theme.Background = Obj("Background", go, 0f, 0f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		theme.Footer = Obj("Footer", go, 0f, -8f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		GameObject plate = Obj("StackPlate", go, 0f, -6f, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SmightyStackPlateCollider));
		// The plate is kinematic, so the stack rests on a 1 x 0.5 box that physics does not move.
		plate.GetComponent<Rigidbody2D>().isKinematic = true;
		plate.GetComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
		theme.StackPlate = plate.GetComponent<SpriteRenderer>();
		stack.StackHolder = plate.GetComponent<SmightyStackPlateCollider>();
		// With the camera at the origin, the view bottom is -10.24. The edge at y -16, spanning x
		// -20 to 20, therefore lies below the view.
		Obj("BottomEdge", go, 0f, -16f, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>().points = new[] { new Vector2(-20f, 0f), new Vector2(20f, 0f) };
		return go;
	}

	static GameObject Smighty()
	{
		GameObject go = Obj("Smighty", null, 0f, 0f, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SmightyCharacterCollider), typeof(SmightyCharacter));
		go.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
		SmightyCharacterCollider col = go.GetComponent<SmightyCharacterCollider>();
		// Both hinge joints start disabled. Program's Look lists a moved body unless an enabled
		// joint connects it to another body.
		col.LeftMotor = go.AddComponent<HingeJoint2D>();
		col.RightMotor = go.AddComponent<HingeJoint2D>();
		col.LeftMotor.enabled = col.RightMotor.enabled = false;
		col.IsPhysicsEnabled = true;
		col.BouncingMaterial = new PhysicsMaterial2D { name = "Bouncing" };
		col.FrictionMaterial = new PhysicsMaterial2D { name = "Friction" };
		SmightyCharacter c = go.GetComponent<SmightyCharacter>();
		// Every part is a child SpriteRenderer at the character's origin, created in
		// ECharacterParts order.
		Func<string, SpriteRenderer> part = n => Obj(n, go, 0f, 0f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		c.body = part("Body");
		c.ear_left = part("EarLeft");
		c.ear_right = part("EarRight");
		c.foot_left = part("FootLeft");
		c.foot_right = part("FootRight");
		c.hand_left = part("HandLeft");
		c.hand_right = part("HandRight");
		c.head = part("Head");
		c.face = part("Face");
		// The face starts inactive and the ice cube renderer starts disabled; the other parts
		// start visible.
		c.face.gameObject.SetActive(false);
		c.IceCube = part("IceCube");
		c.IceCube.enabled = false;
		return go;
	}

	static GameObject Falling(string name, ObjectsCollider.ColliderType type, Type collider, Type behaviour)
	{
		GameObject go = Obj(name, null, 0f, 0f, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), collider, behaviour);
		// The cast throws InvalidCastException unless collider derives from ObjectsCollider.
		ObjectsCollider c = (ObjectsCollider)go.GetComponent(collider);
		c.Type = type;
		c.IsPhysicsEnabled = true;
		return go;
	}

	static GameObject Tutorial(string name, string figure, Type animation)
	{
		// The tutorial root carries its own Canvas, with the label at y 3 above the animated
		// figure at y -2.
		GameObject go = Obj(name, null, 0f, 0f, typeof(Canvas));
		Label(go, "Label", "_tutorial", 0f, 3f);
		Obj(figure, go, 0f, -2f, typeof(Image), animation);
		return go;
	}

	static GameObject Dialogue<T>(string name, string key, out T dialogue) where T : DialogueBase
	{
		// T must derive from DialogueBase. The root has an Image plus the dialogue, with the title
		// 2 units up.
		GameObject go = Obj(name, null, 0f, 0f, typeof(Image), typeof(T));
		Label(go, "Title", key, 0f, 2f);
		dialogue = go.GetComponent<T>();
		return go;
	}

	static GameObject GameOver(string name, bool online)
	{
		GameObject go = Dialogue(name, "_gameOver", out GameOverDialogue d);
		d.OnlineMode = online;
		Label(go, "ScoreLabel", "_score", -1f, 1f);
		// ScoreDisplay is TMP while HighScoreDisplay is a legacy Text.
		d.ScoreDisplay = Label(go, "ScoreDisplay", null, 1f, 1f);
		Label(go, "HighScoreLabel", "_highScore", -1f, 0.3f);
		d.HighScoreDisplay = Obj("HighScoreDisplay", go, 1f, 0.3f, typeof(Text)).GetComponent<Text>();
		d.Trophy = Obj("Trophy", go, 2f, 0.3f, typeof(Image)).GetComponent<Image>();
		// Offline dialogues skip Continue, but Restart and Home stay at y -1.5 in both variants.
		if (online)
		{
			d.ContinueButton = Btn(go, "ContinueButton", "_continue", 0f, -0.5f);
			d.Price = Label(d.ContinueButton.gameObject, "Price", null, 0f, -0.3f);
		}
		d.RestartButton = Btn(go, "RestartButton", "_restart", -1f, -1.5f);
		d.HomeButton = Btn(go, "HomeButton", "_home", 1f, -1.5f);
		return go;
	}
}
