/*
 * Drives the Game scene from end to end: each test boots, clicks Play, steps the frame loop
 * through Frames and then reads the results from the Data singleton and the scene's objects.
 * Values in playerData are written after Boot and before the click, so the scene starts from them.
 * Quiet, Drop and Hazard let a test place exactly the characters, anvils and ice cubes it wants on
 * top of the stack, so scores and stack contents follow only from those drops. Restart inside a
 * test keeps the data folder, so what the game saved is read by the next boot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mitatro;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The Game scene, opened by the main menu's Play button, run by the frame loop.
public class GameTests : GameTest
{
	/// <summary>
	/// Each of these looks its object up on every access, so after a restart or a scene load it
	/// finds the objects of the current scene.
	/// </summary>
	static Data D { get { return Data.getInstance(); } }
	static SmightyStack Stack { get { return Object.FindObjectOfType<SmightyStack>(); } }
	static SmightySpawner Spawner { get { return Object.FindObjectOfType<SmightySpawner>(); } }
	/// <summary>
	/// The connected characters, bottom first: Tower[0] is joined to the plate and the last one is
	/// the top.
	/// </summary>
	static List<SmightyCharacterCollider> Tower { get { return Stack.SmightyCharacterColliders; } }

	// Boots, then plays; the tutorial is taken as done unless asked for.
	static void Play(bool tutorial = false)
	{
		Boot();
		D.playerData.tutorialComplete = !tutorial;
		Click("PlayButton");
	}

	// Plays on a saved stack (with lives, as a saved game has them).
	static void PlayOn(List<int> stack)
	{
		Boot();
		D.playerData.tutorialComplete = true;
		D.playerData.lives = 3;
		D.playerData.smighties = stack;
		// This waits more frames than the default 1.5 seconds before the test reads the stack
		// rebuilt from the saved list.
		Click("PlayButton", 3f);
	}

	// Stops the spawning and returns the falling characters to the pool, so only dropped ones land.
	static void Quiet()
	{
		Spawner.StopSpawning();
		foreach (SmightyCharacterCollider c in Object.FindObjectsOfType<SmightyCharacterCollider>())
			if (!c.IsConnected)
				c.Destroy();
	}

	// Two units above the top of the stack, or of the plate.
	static Vector3 AboveTop()
	{
		Transform top = Tower.Count > 0 ? Tower[Tower.Count - 1].transform : Stack.StackHolder.transform;
		return top.position + new Vector3(0f, 2f, 0f);
	}

	// Drops a character onto the stack and runs a second.
	static GameObject Drop(int id)
	{
		// The character is spawned two units above the top and gets 60 frames of a sixtieth of a
		// second to fall and connect.
		GameObject go = Spawner.SpawnSmighty(D.GetSmightyById(id), AboveTop());
		Frames(1f);
		return go;
	}

	// Drops an anvil (or an ice cube) onto the stack and runs a second.
	static void Hazard(bool anvil)
	{
		if (anvil)
			Spawner.SpawnKiller(AboveTop());
		else
			Spawner.SpawnFreezer(AboveTop());
		Frames(1f);
	}

	static List<int> Ids() { return Tower.Select(c => c.GetComponent<SmightyCharacter>().data.id).ToList(); }

	static T Dialogue<T>() { return ModalDialogueController.instance.CurrentDialogue.GetComponent<T>(); }

	// The active object named so, or null.
	static GameObject Named(string name)
	{
		// FindObjectsOfType returns only active objects, so an inactive object also gives null.
		Transform t = Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.name == name);
		return t == null ? null : t.gameObject;
	}

	static string CountDown()
	{
		TextMeshProUGUI text = Object.FindObjectOfType<GameController>().CountDownText;
		return text.gameObject.activeSelf ? text.text : null;
	}

	[Fact]
	public void PlayDrawsTheSelectedThemeAndSpawnsByTheRules()
	{
		Play();

		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		ThemeRenderer theme = Object.FindObjectOfType<ThemeRenderer>();
		Assert.Same(D.GetSelectedTheme(), theme.ThemeData);
		Assert.Equal(D.GetSelectedTheme().plateSprite, theme.StackPlate.sprite);
		ColorUtility.TryParseHtmlString(D.GetSelectedTheme().backgroundColor, out Color background);
		Assert.Equal(background, Camera.main.backgroundColor);
		Assert.Equal(10, Object.FindObjectsOfType<ThemeObjectRenderer>().Length);
		Assert.Same(D.gameData.settings.spawningRules[0], Spawner.Rules);
		Assert.True(Spawner.AutoSpawning);
		Assert.NotEmpty(Object.FindObjectsOfType<SmightyCharacter>());
		Assert.Equal(1, D.playerData.adsCounter);
		Assert.Null(Named("TouchTutorial(Clone)"));
	}

	[Fact]
	public void TouchMovesThePlateAndACatchJoinsTheStackAndScores()
	{
		Play();
		Input.mouseButton = true;
		// The press is held for a full second at screen x 810 so that the plate follows it; the
		// check allows a difference of two decimal places in world x.
		Input.mousePosition = new Vector3(810f, 300f, 0f);
		Frames(1f);
		Input.mouseButton = false;
		Assert.Equal(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Stack.StackHolder.transform.position.x, 2);

		GCManager.GetInstance().Initialize();
		// Starting at 9995, one catch worth 10 gives 10005, which unlocks superStacker; calling
		// Initialize beforehand lets the unlock reach the game services, whose calls show in the
		// log.
		D.playerData.score = 9995;
		string log = Output(() => Drop(1));

		Assert.Single(Tower);
		Assert.True(Tower[0].IsConnected);
		Assert.Equal(new List<int> { 1 }, D.playerData.smighties);
		Assert.Equal(10005, D.playerData.score);
		Assert.Equal("10005", Named("ScoreDisplay").GetComponent<Text>().text);
		Assert.True(D.playerData.achievements.superStacker);
		Assert.Contains("unlock achievement " + PlayerAchievements.SuperStacker, log);
	}

	[Fact]
	public void TheGoldenCharacterStartsTheStackAttackForBonusDuration()
	{
		Play();
		Quiet();
		GameSettings settings = D.gameData.settings;
		Drop(0);
		// The golden character scores goldenSmightyValue alone and starts the stack attack, during
		// which no further golden character spawns.
		Assert.Equal(settings.goldenSmightyValue, D.playerData.score);
		Assert.NotNull(Named("StackAttackHeader(Clone)"));
		Assert.False(Spawner.SpawnGoldenSmighty);
		Drop(1);
		// During the attack a plain catch is worth smightyValue times bonusMultiplier.
		Assert.Equal(settings.goldenSmightyValue + settings.smightyValue * settings.bonusMultiplier, D.playerData.score);
		// Counted from the golden spawn, bonusDuration seconds have passed at this point, part of
		// the first second taken by the fall, so the header is still up; one more second ends the
		// attack and golden spawning returns.
		Frames(settings.bonusDuration - 2f);
		Assert.NotNull(Named("StackAttackHeader(Clone)"));
		Frames(1f);
		Assert.Null(Named("StackAttackHeader(Clone)"));
		Assert.True(Spawner.SpawnGoldenSmighty);
	}

	[Fact]
	public void AnIceCubeFreezesTheStackForFiveSeconds()
	{
		Play();
		Quiet();
		Drop(1);
		Hazard(false);
		Assert.True(Tower[0].IsFreezed);
		Assert.True(D.playerData.achievements.brainFreeze);
		// While the stack is frozen it takes no catch, so this second character does not join.
		Drop(2);
		Assert.Single(Tower);
		// From the ice cube's spawn, 1 + 1 + 3 = 5 seconds have passed with the stack still
		// frozen; the next second thaws it and a catch joins again.
		Frames(3f);
		Assert.True(Tower[0].IsFreezed);
		Frames(1f);
		Assert.False(Tower[0].IsFreezed);
		Drop(2);
		Assert.Equal(2, Tower.Count);
	}

	[Fact]
	public void PauseButtonOrBackPausesAndTheDialogueResumesRestartsOrQuits()
	{
		Play();
		Drop(1);
		Click("PauseButton");
		Assert.NotNull(Dialogue<GamePauseDialogue>());
		Assert.False(Spawner.AutoSpawning);
		// Pausing stops the physics of every character, both falling and stacked.
		Assert.All(Object.FindObjectsOfType<SmightyCharacterCollider>(), c => Assert.False(c.GetComponent<Rigidbody2D>().simulated));
		Click("ResumeButton");
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.True(Spawner.AutoSpawning);

		Input.keys.Add(KeyCode.Escape);
		Frames(1f / 60f);
		Input.keys.Clear();
		Frames(1f);
		Click("RestartButton", 2f);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.Empty(D.playerData.smighties);
		Assert.Equal(0, D.playerData.score);
		Assert.Empty(Tower);

		Click("PauseButton");
		Click("QuitButton", 2f);
		Assert.Equal("Landing", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void GameOverShowsTheScoreAndContinuesAfterTheRewardedVideo()
	{
		Play();
		GCManager.GetInstance().Initialize();
		Quiet();
		Drop(1);
		// With one life left the anvil takes the count to -1, which ends the game.
		D.playerData.lives = 1;
		string log = Output(() => Hazard(true));

		Assert.Equal(-1, D.playerData.lives);
		GameOverDialogue over = Dialogue<GameOverDialogue>();
		Assert.True(over.OnlineMode);
		// A single catch worth 10 is also the new high score, so the trophy shows and the score is
		// submitted.
		Assert.Equal("10", over.ScoreDisplay.text);
		Assert.Equal("10", over.HighScoreDisplay.text);
		Assert.True(over.Trophy.enabled);
		Assert.Contains("submit score 10", log);
		Assert.False(Spawner.AutoSpawning);

		// The continue restores three lives and runs a countdown from 3 at one step per second
		// before spawning resumes, and the score is kept.
		Click("ContinueButton", 2f);
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.Equal(3, D.playerData.lives);
		Assert.Equal("3", CountDown());
		Frames(1f);
		Assert.Equal("2", CountDown());
		Frames(1f);
		Assert.Equal("1", CountDown());
		Frames(1.2f);
		Assert.Null(CountDown());
		Assert.True(Spawner.AutoSpawning);
		Assert.Equal(10, D.playerData.score);
	}

	[Fact]
	public void ARepeatedCharacterRaisesTheMultiplier()
	{
		Play();
		Quiet();
		foreach (int id in new[] { 1, 1, 1, 2 })
			Drop(id);
		// Each repeat of the same id is worth 10 more than the last one (10, 20, 30), and a
		// different id starts again at 10, for 70 in all.
		Assert.Equal(10 + 20 + 30 + 10, D.playerData.score);
	}

	[Fact]
	public void TiltMovesThePlateAndHasItsTutorial()
	{
		Boot();
		D.playerData.useAccelerometer = true;
		Click("PlayButton");
		Assert.NotNull(Named("TiltTutorial(Clone)"));
		// Half a second of x tilt at 0.5 moves the plate more than one unit to the right.
		Input.acceleration = new Vector3(0.5f, 0f, 0f);
		Frames(0.5f);
		Assert.True(Stack.StackHolder.transform.position.x > 1f);
	}

	[Fact]
	public void TheTutorialShowsOnTheFirstGameUntilTheFirstPoints()
	{
		Play(true);
		Assert.NotNull(Named("TouchTutorial(Clone)"));
		Quiet();
		Drop(1);
		Assert.True(D.playerData.tutorialComplete);
		Assert.Null(Named("TouchTutorial(Clone)"));
	}

	[Fact]
	public void EveryAdPerRoundsRoundsAnInterstitialThenTheRemoveAdsDialogue()
	{
		Boot();
		D.playerData.tutorialComplete = true;
		// With the counter at adPerRounds, the play shows the remove ads dialogue, sets the
		// counter back to 1 and holds spawning until the dialogue closes.
		D.playerData.adsCounter = D.gameData.settings.adPerRounds;
		Click("PlayButton");
		Assert.NotNull(Dialogue<RemoveAdsDialogue>());
		Assert.Equal(1, D.playerData.adsCounter);
		Assert.False(Spawner.AutoSpawning);
		Click("NoButton");
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.True(Spawner.AutoSpawning);

		// A fresh start repeats the case with showAds off: no dialogue opens and spawning starts
		// at once.
		Restart();
		Boot();
		D.playerData.tutorialComplete = true;
		D.playerData.adsCounter = D.gameData.settings.adPerRounds;
		D.playerData.showAds = false;
		Click("PlayButton");
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.True(Spawner.AutoSpawning);
	}

	[Fact]
	public void GoingToTheBackgroundSavesAndPausesAndTheStackIsRestoredOnTheNextPlay()
	{
		Play();
		Quiet();
		Drop(2);
		Drop(3);
		// One paused frame stands for the app going to the background, which saves the stack and
		// shows the pause dialogue once the app resumes.
		Host.Pause(true);
		Host.Step(1f / 60f);
		Host.Pause(false);
		Frames(1f);
		Assert.NotNull(Dialogue<GamePauseDialogue>());

		// The next start reads the saved 2 and 3 back, rebuilds the tower from them and restores
		// the score of 10 for each.
		Restart();
		Play();
		Frames(1f);

		Assert.Equal(new List<int> { 2, 3 }, D.playerData.smighties);
		Assert.Equal(new List<int> { 2, 3 }, Ids());
		Assert.Equal(20, D.playerData.score);
		Assert.True(Spawner.AutoSpawning);
	}

	// The rule whose size range holds the stack's size: the characters' gravity, and an ice cube
	// every spawnFreezeMin + 1 to spawnFreezeMax characters.
	[Theory]
	[InlineData(0, 0)]
	[InlineData(5, 1)]
	[InlineData(15, 2)]
	public void SpawningFollowsTheRuleForTheStackSize(int size, int rule)
	{
		// Sizes 0, 5 and 15 fall in the ranges of rules 0, 1 and 2.
		PlayOn(Enumerable.Repeat(1, size).ToList());
		SpawningRules rules = D.gameData.settings.spawningRules[rule];
		Assert.Same(rules, Spawner.Rules);
		List<float> gravity = new List<float>();
		List<int> ice = new List<int>();
		// Id 0 is the golden character, whose gravity is not checked against the rule.
		Spawner.ON_SMIGHTY_SPAWN += c => {
			if (c.GetComponent<SmightyCharacter>().data.id != 0)
				gravity.Add(c.GetComponent<Rigidbody2D>().gravityScale);
		};
		// Each ice cube records how many characters had spawned before it, so the gap between the
		// first two cubes is the number of characters between them.
		Spawner.ON_FREEZER_SPAWN += f => ice.Add(gravity.Count);
		// The run lasts spawnSpeedMax times 2 × spawnFreezeMax + 2, which the test relies on to
		// see at least two ice cubes.
		Frames(rules.spawnSpeedMax * (2 * rules.spawnFreezeMax + 2));
		Assert.All(gravity, g => Assert.InRange(g, rules.gravityMin, rules.gravityMax));
		Assert.InRange(ice[1] - ice[0], rules.spawnFreezeMin + 1, rules.spawnFreezeMax);
	}

	[Fact]
	public void TheRulesReadTheSameOnACommaDecimalDevice()
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml("<rule spawnSpeedMin=\"1.6\" gravityMax=\"0.35\"/>");
		CultureInfo was = CultureInfo.CurrentCulture;
		// Under de-DE the decimal separator is a comma, yet the attributes still read as 1.6 and
		// 0.35 and are written back with a dot.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			SpawningRules rule = SpawningRules.serialize(xml.DocumentElement);
			Assert.Equal(1.6f, rule.spawnSpeedMin);
			Assert.Equal(0.35f, rule.gravityMax);
			Assert.Equal("1.6", SpawningRules.deserialize(rule).Attributes["spawnSpeedMin"].Value);
		}
		finally
		{
			CultureInfo.CurrentCulture = was;
		}
	}

	[Fact]
	public void TheRuleChangesWithTheCatchThatReachesItsSize()
	{
		PlayOn(new List<int> { 1, 2, 3, 1 });
		Quiet();
		// The four saved characters plus this catch make five, which is in rule 1's range, and the
		// spawner switches to that rule at once.
		Drop(2);
		Assert.Same(D.gameData.settings.spawningRules[1], Spawner.Rules);
	}

	[Fact]
	public void TheStackKeepsStackHeightAndTheThemeScrolls()
	{
		Play();
		Quiet();
		ThemeRenderer theme = Object.FindObjectOfType<ThemeRenderer>();
		float plate = Stack.StackHolder.transform.position.y, footer = theme.Footer.transform.position.y;
		List<GameObject> caught = new List<GameObject>();
		// This makes StackHeight + 1 drops, one more than the tower shows, so the bottom character
		// leaves the tower.
		for (int i = 0; i <= Stack.StackHeight; i++)
			caught.Add(Drop(1 + i % 3));

		Assert.Equal(Stack.StackHeight, Tower.Count);
		Assert.Equal(Stack.StackHeight + 1, D.playerData.smighties.Count);
		// The first catch is deactivated and the second becomes the new bottom joined to the
		// plate, while the saved list keeps all of them and the plate and the theme footer move
		// down.
		Assert.False(caught[0].activeSelf);
		Assert.Same(caught[1], Tower[0].gameObject);
		Assert.Same(Stack.StackHolder.GetComponent<Rigidbody2D>(), Tower[0].LeftMotor.connectedBody);
		Assert.True(Stack.StackHolder.transform.position.y < plate);
		Assert.True(theme.Footer.transform.position.y < footer);
	}

	[Fact]
	public void AnAnvilCostsALifeKnocksOffKillForceAndRefillsFromTheSavedStack()
	{
		PlayOn(new List<int> { 1, 2, 3, 1, 2, 3, 1, 2, 3, 1 });
		// Ten saved ids show as a tower of seven.
		Assert.Equal(7, Tower.Count);
		Assert.True(Spawner.AutoSpawning);
		Quiet();
		List<SmightyCharacterCollider> before = new List<SmightyCharacterCollider>(Tower);

		Hazard(true);
		Frames(1f);

		Assert.Equal(2, D.playerData.lives);
		// The anvil knocks the top three characters off, so the saved list drops to seven and the
		// tower is refilled from it, and the three knocked off are no longer connected.
		Assert.Equal(new List<int> { 1, 2, 3, 1, 2, 3, 1 }, D.playerData.smighties);
		Assert.Equal(D.playerData.smighties, Ids());
		Assert.All(before.Skip(4), c => Assert.False(c.IsConnected));
		Assert.True(Tower[6].AcceptConnection);
		Assert.True(D.playerData.achievements.toppleOver);
		Drop(2);
		// The new catch becomes the eighth saved id, while the tower still shows seven.
		Assert.Equal(7, Tower.Count);
		Assert.Equal(8, D.playerData.smighties.Count);
	}

	[Fact]
	public void AnAnvilThatClearsTheTowerRefillsItFromTheSavedStack()
	{
		PlayOn(new List<int> { 1, 2, 3, 1, 2, 3, 1, 2, 3, 1 });
		Quiet();
		// A kill force of StackHeight knocks off the whole tower and leaves three saved ids, which
		// are rebuilt from the plate up with input turned back on.
		Stack.KillForce = Stack.StackHeight;

		Hazard(true);
		Frames(1f);

		Assert.Equal(new List<int> { 1, 2, 3 }, D.playerData.smighties);
		Assert.Equal(D.playerData.smighties, Ids());
		Assert.Same(Stack.StackHolder.GetComponent<Rigidbody2D>(), Tower[0].LeftMotor.connectedBody);
		Assert.True(Tower[2].AcceptConnection);
		Assert.True(Stack.StackHolder.UpdateInput);
	}

	[Fact]
	public void TheLivesDisplayFollowsAndTheThirdAnvilEndsTheGame()
	{
		Play();
		Quiet();
		LivesDisplay display = Object.FindObjectOfType<LivesDisplay>();
		Hazard(true);
		Hazard(true);
		Assert.Equal(1, D.playerData.lives);
		// After two anvils the display shows one life icon and two kill icons, and no dialogue
		// opens yet.
		Assert.Equal(new[] { display.LifeIcon, display.KillIcon, display.KillIcon }, display.Lives.Select(l => l.sprite));
		Assert.Equal(0, ModalDialogueController.instance.count);
		Hazard(true);
		// The third anvil takes lives to -1, every icon turns to the kill icon and the game over
		// dialogue opens.
		Assert.Equal(-1, D.playerData.lives);
		Assert.All(display.Lives, l => Assert.Equal(display.KillIcon, l.sprite));
		Assert.NotNull(Dialogue<GameOverDialogue>());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AfterTheContinueTheGameOverOffersRestartOrHome(bool restart)
	{
		Play();
		Quiet();
		D.playerData.highScore = 100;
		// With rewarded already set the dialogue is not in online mode, and the score of 10 stays
		// under the high score of 100, so the trophy is off.
		D.playerData.rewarded = true;
		D.playerData.lives = 1;
		Drop(1);
		Hazard(true);
		GameOverDialogue over = Dialogue<GameOverDialogue>();
		Assert.False(over.OnlineMode);
		Assert.False(over.Trophy.enabled);
		Assert.Equal("100", over.HighScoreDisplay.text);

		Click(restart ? "RestartButton" : "HomeButton", 2f);
		Assert.Equal(restart ? "Game" : "Landing", SceneManager.GetActiveScene().name);
		Assert.Equal(0, D.playerData.score);
		Assert.Empty(D.playerData.smighties);
	}
}
