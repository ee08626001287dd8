/*
 * Runs one round of the stacking game. Awake asks the preloader for the selected theme, and
 * ThemeReady builds the theme template and takes its renderer, spawner and stack. It then shows a
 * video ad or respawns the stack the player saved. StartGame hooks the stack's events: each added
 * piece scores points, is appended to the saved stack list, re-selects spawning rules and can
 * start a timed bonus attack. Pause, game over, rewarded-video continue, restart and home all
 * steer the shared flags paused, gameOver, attack and showingAd. Restart and home clear the saved
 * stack and score before loading a scene, so the next round starts fresh.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using TMPro;
using Mitatro;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Needs UICanvas, PauseButton and CountDownText assigned on the component; Spawner, Stack and
/// Theme come from the instantiated theme template instead.
/// </summary>
public class GameController : MonoBehaviour
{
	public Canvas UICanvas;
	public Button PauseButton;
	/// <summary>
	/// Hidden in Awake and shown only during the 3-2-1 countdown that follows a finished rewarded
	/// video.
	/// </summary>
	public TextMeshProUGUI CountDownText;

	/// <summary>
	/// Shared data singleton; score, saved stack ids, lives, ad counter and achievement flags are
	/// all read and written through it, and persisted with SavePlayerData.
	/// </summary>
	private Data data;
	/// <summary>
	/// Guard for PauseGame so a repeated call with the same value does nothing; OnApplicationPause
	/// also reads it so it does not pause twice.
	/// </summary>
	private bool paused;
	/// <summary>
	/// Set when game over starts and cleared only by RewardApproved; while true, resuming from the
	/// pause dialogue leaves the game paused.
	/// </summary>
	private bool gameOver;
	/// <summary>
	/// True from StartStackAttack until StopStackAttack; it multiplies points, blocks a second
	/// attack from starting, and tells PauseGame to freeze or resume the attack timer.
	/// </summary>
	private bool attack;
	/// <summary>
	/// True while an ad is being shown, so an application pause during the ad does not open the
	/// pause dialogue.
	/// </summary>
	private bool showingAd;
	/// <summary>
	/// Seconds left in the bonus attack; set to bonusDuration and lowered by one on each one-second
	/// Timer tick.
	/// </summary>
	private int attackCounter;
	/// <summary>
	/// Counts restored pieces that have connected to the stack; StartGame runs when it reaches the
	/// saved stack size.
	/// </summary>
	private int initialSpawningCounter;
	/// <summary>
	/// Spawner, Stack and Theme stay null until ThemeReady, so nothing that touches them may run
	/// before the theme has loaded.
	/// </summary>
	private SmightySpawner Spawner;
	private SmightyStack Stack;
	private ThemeRenderer Theme;
	/// <summary>
	/// Header and particle objects that exist only during a bonus attack, and the pending
	/// one-second tick that PauseStackAttack must stop.
	/// </summary>
	private GameObject stackAttackText;
	private GameObject stackAttackEffects;
	private Coroutine stackAttackTimer;
	/// <summary>
	/// Theme loading is asynchronous, so all further setup waits for the ThemeReady callback.
	/// </summary>
	private void Awake()
	{
		data = Data.getInstance();
		
		AssetsPreloader.Instance.preloadTheme(data.GetSelectedTheme(), new AssetsPreloader.ThemeLoaded(ThemeReady));
		CountDownText.gameObject.SetActive(false);
	}
	/// <summary>
	/// Builds the theme template, wires its components into this controller, and then decides
	/// whether this round starts with an ad.
	/// </summary>
	private void ThemeReady(Theme themeData)
	{
		GameObject themeTemplate = Instantiate(Resources.Load<GameObject>("ThemeTemplate"));
		Theme = themeTemplate.GetComponent<ThemeRenderer>();
		Theme.ThemeData = themeData;

		Spawner = themeTemplate.GetComponent<SmightySpawner>();
		Stack = themeTemplate.GetComponent<SmightyStack>();

		// Ad gating: with adPerRounds 3 and adsCounter at 3, the counter resets to 0 and the ad
		// shows; OnAdComplete then raises it to 1, so the next two rounds raise it to 2 and 3 and
		// the third shows an ad again. If ShowAd cannot show one, the counter stays at 0.
		if (data.playerData.adsCounter >= data.gameData.settings.adPerRounds && data.playerData.showAds)
		{
			data.playerData.adsCounter = 0;
			ShowAd();
		}
		else
		{
			data.playerData.adsCounter++;
			StartCoroutine(SpawnPlayerSmighties());
		}
	}
	/// <summary>
	/// If no ad is ready or the device is offline, the round goes straight to spawning. Otherwise
	/// the round continues only through OnAdComplete and the remove-ads dialogue.
	/// </summary>
	private void ShowAd()
	{
		if (!Advertisement.IsReady() || Application.internetReachability == NetworkReachability.NotReachable)
		{
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Unable to show Ad"));

            Analytics.CustomEvent("Unable to show Ad", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
            StartCoroutine(SpawnPlayerSmighties());
		}
		else
		{
			// Marked before showing so OnApplicationPause skips the pause dialogue while the ad is
			// on screen.
			showingAd = true;
			ShowOptions options = new ShowOptions();
			options.resultCallback = new Action<ShowResult>(OnAdComplete);
			Advertisement.Show("video", options);
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Show Ad"));

            Analytics.CustomEvent("Show Ad", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
        }
	}
	/// <summary>
	/// Runs for any ad result, since the result is not inspected, and opens the remove-ads
	/// dialogue. Spawning resumes from that dialogue's yes or no handlers.
	/// </summary>
	private void OnAdComplete(ShowResult resul)
	{
		GameObject RemoveAdsDialogueTemplate = Instantiate(Resources.Load<GameObject>("RemoveAdsDialogue"));

		RemoveAdsDialogue RemoveAdsDialogue = RemoveAdsDialogueTemplate.GetComponent<RemoveAdsDialogue>();
		RemoveAdsDialogue.ModalDialogueController = ModalDialogueController.instance;
		RemoveAdsDialogue.ON_YES += OnRemoveAds;
		RemoveAdsDialogue.ON_NO += OnDontRemoveAds;
		ModalDialogueController.instance.open(
				RemoveAdsDialogueTemplate,
				0,
				ModalDialogueController.EModalAnimationDirection.Bottom,
				ModalDialogueController.EModalAnimationDirection.Bottom,
				LeanTweenType.easeInCubic,
				0.3f, 0.3f, 0.5f, false);

		// Counts this ad round toward adPerRounds, after ThemeReady reset the counter to 0.
		data.playerData.adsCounter++;
		showingAd = false;
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("Ad Shown"));

        Analytics.CustomEvent("Ad Shown", new Dictionary<string, object>
        {
            { "Category", "GAME" }
        });
    }
	/// <summary>
	/// Blocks the UI and starts buying the no-ads product. It listens on the static IAP events
	/// until one of the purchase handlers detaches the three handlers and unblocks the UI.
	/// </summary>
	private void OnRemoveAds(RemoveAdsDialogue dialogue)
	{
		try
		{
			UIBlocker.Instance.BlockUI(true);
			IAPManager.Instance.BuyProduct(data.GetProductByType(EProductTypes.NoAds).id);
			IAPManager.OnPurchased += OnRemoveAdsPurchased;
			IAPManager.OnFailed += OnRemoveAdsPurchaseFaild;
			IAPManager.OnCanceled += OnRemoveAdsPurchaseFaild;
			GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("Remove Ads Button"));

            Analytics.CustomEvent("Remove Ads Button", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
        }
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Detaches from the IAP events first, so later purchase results do not reach this handler
	/// again.
	/// </summary>
	private void OnRemoveAdsPurchased(object result)
	{
		try
		{
			IAPManager.OnPurchased -= OnRemoveAdsPurchased;
			IAPManager.OnFailed -= OnRemoveAdsPurchaseFaild;
			IAPManager.OnCanceled -= OnRemoveAdsPurchaseFaild;
			string id = string.Empty;
			// An `as` cast gives null for any other type, and the next line then throws into the
			// catch, which only logs.
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			// Only a no-ads result acts. It closes the dialogue if it is the remove-ads one, turns
			// ads off for good, saves, and starts the round.
			if (product.type == (int)EProductTypes.NoAds)
			{
				if (ModalDialogueController.instance.CurrentDialogue.GetComponent<RemoveAdsDialogue>() != null)
				{
					ModalDialogueController.instance.close();
				}
				UIBlocker.Instance.BlockUI(false);
				data.playerData.showAds = false;
				data.SavePlayerData();
				StartCoroutine(SpawnPlayerSmighties());
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("NoAds Purchased"));

                Analytics.CustomEvent("NoAds Purchased", new Dictionary<string, object>
                {
                    { "Category", "GAME" }
                });
            }
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Handles failure or cancel of a purchase. The UI is unblocked and the handlers detached only
	/// when the result names the no-ads product; for any other product the handlers stay attached.
	/// </summary>
	private void OnRemoveAdsPurchaseFaild(object result)
	{
		try
		{
			string id = string.Empty;
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			if (product.type == (int)EProductTypes.NoAds)
			{
				UIBlocker.Instance.BlockUI(false);
				IAPManager.OnPurchased -= OnRemoveAdsPurchased;
				IAPManager.OnFailed -= OnRemoveAdsPurchaseFaild;
				IAPManager.OnCanceled -= OnRemoveAdsPurchaseFaild;
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("NoAds Purchase Faild"));

                Analytics.CustomEvent("NoAds Purchase Faild", new Dictionary<string, object>
                {
                    { "Category", "GAME" }
                });
            }
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Detaches this controller from the dialogue and starts the round with ads still enabled.
	/// </summary>
	private void OnDontRemoveAds(RemoveAdsDialogue dialogue)
	{
		dialogue.ON_YES -= OnRemoveAds;
		dialogue.ON_NO -= OnDontRemoveAds;
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("NoAds Purchase Cancelled"));

        Analytics.CustomEvent("NoAds Purchase Cancelled", new Dictionary<string, object>
        {
            { "Category", "GAME" }
        });
        StartCoroutine(SpawnPlayerSmighties());
	}
	/// <summary>
	/// Called from StartGame and from the continue paths after a game over. ON_ADDED invokes
	/// handlers in subscription order, so OnSmightyAdded updates score and stack before
	/// OnStackChanged reads them for rules and score achievements.
	/// </summary>
	private void AddEventListeners()
	{
		PauseButton.onClick.AddListener(OnPauseGame);
		Stack.ON_GAMEOVER += OnGameOverEvent;
		Stack.ON_ADDED += OnSmightyAdded;
		Stack.ON_ADDED += OnStackChanged;
		Stack.ON_REMOVED += OnStackChanged;
		Stack.ON_REMOVED += OnSmightyRemoved;
		Stack.ON_FREEZE += OnStackFreeze;
		TouchDetector.OnKeyEscape += OnAndroidBack;
	}
	/// <summary>
	/// RemoveAllListeners drops every click listener on the pause button, not only OnPauseGame;
	/// removing a delegate that was never added is a no-op.
	/// </summary>
	private void RemoveEventListeners()
	{
		PauseButton.onClick.RemoveAllListeners();
		Stack.ON_GAMEOVER -= OnGameOverEvent;
		Stack.ON_ADDED -= OnStackChanged;
		Stack.ON_REMOVED -= OnStackChanged;
		Stack.ON_ADDED -= OnSmightyAdded;
		Stack.ON_REMOVED -= OnSmightyRemoved;
		Stack.ON_FREEZE -= OnStackFreeze;
		TouchDetector.OnKeyEscape -= OnAndroidBack;
	}
	/// <summary>
	/// Coroutine that prepares the round. Input is off and the theme scrolls slowly (0.1) until
	/// StartGame sets play speed.
	/// </summary>
	IEnumerator SpawnPlayerSmighties()
	{
		Stack.StackHolder.UpdateInput = false;
		Theme.MoveSpeed = 0.1f;

		// An empty saved stack means a fresh round: lives and the used-reward flag reset, and play
		// starts at once or after the tutorial.
		if (data.playerData.smighties.Count == 0)
		{
			data.playerData.lives = 3;
			data.playerData.rewarded = false;
			if (data.playerData.tutorialComplete)
				StartGame();
			else
			{
				// Chooses the tilt or touch tutorial from the player's input setting; the tutorial
				// object lives until the first points are scored.
				GameObject tutorial = (data.playerData.useAccelerometer) ? Instantiate(Resources.Load<GameObject>("TiltTutorial")) : Instantiate(Resources.Load<GameObject>("TouchTutorial"));

				Stack.StackHolder.UpdateInput = true;
				yield return new WaitForSeconds(1f);
				StartGame();

				// Yielding a plain value waits one frame, so this polls each frame until the first
				// score, then records the tutorial as done.
				while (data.playerData.score == 0)
					yield return false;

				data.playerData.tutorialComplete = true;
				data.SavePlayerData();
				data.SaveGameInfo();
				
				Destroy(tutorial);
			}
			yield break;
		}
		// Non-empty stack: each saved id is respawned 0.1 s apart. StartGame runs from
		// OnInitialPlayerSmightySpawned once all of them have connected.
		yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < data.playerData.smighties.Count; i++)
		{
			try
			{
				GameObject smighty = Spawner.SpawnSmighty(data.GetSmightyById(data.playerData.smighties[i]));
				// Places each restored piece at x = 0, keeping its spawn height and depth.
				smighty.transform.position = new Vector3(0, smighty.transform.position.y, smighty.transform.position.z);
				// Gravity scale 20 makes restored pieces fall twenty times as fast as default
				// gravity.
				smighty.GetComponent<Rigidbody2D>().gravityScale = 20;
				smighty.GetComponent<SmightyCharacterCollider>().ON_CONNECTED += OnInitialPlayerSmightySpawned;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
                GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
                Analytics.CustomEvent("Error", new Dictionary<string, object>
                {
                    { "Category", "GAME" },
                    { "Message", e.Message },
                });
            }
			yield return new WaitForSeconds(0.1f);
		}
		
		// Game over is triggered right away if lives are already below zero after restoring.
		if (data.playerData.lives < 0)
		{
			OnGameOverEvent();
		}
		yield return true;
		
	}
	/// <summary>
	/// Example: with 4 saved ids, StartGame runs on the fourth connection. Each piece unsubscribes
	/// so later reconnections are not counted.
	/// </summary>
	private void OnInitialPlayerSmightySpawned(SmightyCharacterCollider smighty)
	{
		initialSpawningCounter++;
		smighty.ON_CONNECTED -= OnInitialPlayerSmightySpawned;

		if (initialSpawningCounter == data.playerData.smighties.Count)
		{
			StartGame();
		}
	}
	/// <summary>
	/// Order matters: input and data updates turn on, events get hooked, and rules match the
	/// current stack size before auto-spawning and the first spawn. Then the theme moves at play
	/// speed 0.3.
	/// </summary>
	private void StartGame()
	{
		Stack.StackHolder.UpdateInput = true;
		Stack.UpdatePlayerData = true;
		AddEventListeners();
		UpdateSpawningRules();
		Spawner.AutoSpawning = true;
		Spawner.SetFreezingCounter();
		Spawner.SetKillerCounter();
		Spawner.SetGoldenSmightyCounter();
		Spawner.Spawn();
		Theme.MoveSpeed = 0.3f;
	}
	/// <summary>
	/// Freezes or resumes every ObjectsCollider except the stack plate by toggling its physics
	/// flag, kinematic mode and simulation, then stops or restarts spawning, input and data
	/// updates.
	/// </summary>
	private void PauseGame(bool pause)
	{
		try
		{
			if (paused == pause)
				return;

			paused = pause;
			ObjectsCollider[] smighties = FindObjectsOfType<ObjectsCollider>();
			for (int i = 0; i < smighties.Length; i++)
			{
				if (!(smighties[i] is SmightyStackPlateCollider))
				{
					smighties[i].IsPhysicsEnabled = !paused;
					Rigidbody2D rb = smighties[i].GetComponent<Rigidbody2D>();
					rb.isKinematic = paused;
					rb.simulated = !paused;
				}
			}

			if (paused)
			{
				// Pausing stops the attack tick; unpausing starts a fresh one-second tick, so the
				// part of the second that had passed is counted again.
				if (attack)
					PauseStackAttack();

				Spawner.StopSpawning();
				Stack.StackHolder.UpdateInput = false;
				Stack.UpdatePlayerData = false;
			}
			else
			{
				if (attack)
					UnPauseStackAttack();

				Spawner.AutoSpawning = true;
				Spawner.Spawn();
				Stack.StackHolder.UpdateInput = true;
				Stack.UpdatePlayerData = true;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Pieces with id 0 score a flat goldenSmightyValue; others score multiplier × smightyValue.
	/// During an attack either amount is multiplied by bonusMultiplier. Example: smightyValue 10,
	/// multiplier 3, bonusMultiplier 2 gives 60.
	/// </summary>
	private int CalculatePoints(Smighty smighty)
	{
		int multiplier = GetScoreMultiplier(smighty);
		int points = (smighty.id != 0) ? multiplier * data.gameData.settings.smightyValue : data.gameData.settings.goldenSmightyValue;
		if (attack)
			points *= data.gameData.settings.bonusMultiplier;
        GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Score Multiplier")
                    .SetEventValue(multiplier));

        Analytics.CustomEvent("Score Multiplier", new Dictionary<string, object>
        {
            { "Category", "GAME" },
            { "Multiplier", multiplier },
        });

		return points;
	}
	/// <summary>
	/// One plus the length of the run of matching ids at the top of the saved stack. Example: stack
	/// [5, 2, 2] and a new 2 gives 3, a new 5 gives 1, and an empty stack gives 1. It is called
	/// before the new id is appended.
	/// </summary>
	private int GetScoreMultiplier(Smighty smighty)
	{
		int multiplier = 1;

		if (data.playerData.smighties.Count > 0)
		{
			for (int i = data.playerData.smighties.Count - 1; i >= 0; i--)
			{
				if (data.playerData.smighties[i] == smighty.id)
					multiplier++;
				else
					return multiplier;
			}
		}

		return multiplier;
	}
	private void OnSmightyAdded(SmightyCharacterCollider smighty)
	{
		// The score popup is parented to the UI canvas but placed at the piece's world position.
		GameObject scoreParticle = Instantiate(Resources.Load<GameObject>("ScoreParticle"));
		scoreParticle.transform.SetParent(UICanvas.transform, false);
		scoreParticle.transform.position = new Vector3(smighty.transform.position.x, smighty.transform.position.y, smighty.transform.position.z);

		Smighty smightyObj = smighty.GetComponent<SmightyCharacter>().data;
		int points = CalculatePoints(smightyObj);
		// Score is added before the id is appended, so the multiplier counts only pieces already
		// on the stack.
		data.playerData.score += points;
		data.playerData.smighties.Add(smighty.GetComponent<SmightyCharacter>().data.id);
		scoreParticle.GetComponent<UnityEngine.UI.Text>().text = "+ " + points.ToString();

		// Only an id 0 piece starts the attack, and only when none is running; one landing during
		// an attack just scores.
		if (smightyObj.id == 0 && !attack)
		{
			attackCounter = data.gameData.settings.bonusDuration;
			StartStackAttack();
			UpdateStackAttackAchievement();
		}

		// The popup rises 2 units over 0.8 s and is destroyed at the end; the fade starts at 0.5 s
		// and lasts 0.3 s, so it ends with the move.
		LeanTween.move(scoreParticle, new Vector3(scoreParticle.transform.position.x, scoreParticle.transform.position.y + 2, scoreParticle.transform.position.z), 0.8f)
			.setOnComplete(() =>
			{
				Destroy(scoreParticle);
			});
		LeanTween.alpha(scoreParticle.GetComponent<RectTransform>(), 0, 0.3f).setDelay(0.5f);
	}
	/// <summary>
	/// Removal of any piece unlocks the achievement; its flag stops GCManager from being called
	/// again.
	/// </summary>
	private void OnSmightyRemoved(SmightyCharacterCollider smighty)
	{
		UpdateKillAchievement();
	}
	private void OnStackFreeze()
	{
		UpdateFreezeAchievement();
    }
	/// <summary>
	/// Runs on both add and remove, so spawning rules always follow the new stack size.
	/// </summary>
	private void OnStackChanged(SmightyCharacterCollider smighty)
	{
		UpdateSpawningRules();
		UpdateScoreAchievement();
	}
	/// <summary>
	/// Separate checks at 10000 and 20000, so one jump past both thresholds unlocks both in the
	/// same call.
	/// </summary>
	private void UpdateScoreAchievement()
	{
		if(!data.playerData.achievements.superStacker && data.playerData.score >= 10000)
		{
			data.playerData.achievements.superStacker = true;
			GCManager.GetInstance().SetAchievement( PlayerAchievements.SuperStacker );
        }

		if(!data.playerData.achievements.highAchiever && data.playerData.score >= 20000)
		{
			data.playerData.achievements.highAchiever = true;
			GCManager.GetInstance().SetAchievement( PlayerAchievements.HighAchiever );
        }
	}
	private void UpdateStackAttackAchievement()
	{
		if (!data.playerData.achievements.bonusSmighty)
		{
            data.playerData.achievements.bonusSmighty = true;
			GCManager.GetInstance().SetAchievement( PlayerAchievements.BonusSmighty );
        }
	}
	private void UpdateKillAchievement()
	{
		if(!data.playerData.achievements.toppleOver)
		{
			data.playerData.achievements.toppleOver = true;
			GCManager.GetInstance().SetAchievement( PlayerAchievements.ToppleOver );
		}
	}
	private void UpdateFreezeAchievement()
	{
		if(!data.playerData.achievements.brainFreeze)
		{
			data.playerData.achievements.brainFreeze = true;
			GCManager.GetInstance().SetAchievement( PlayerAchievements.BrainFreeze );
		}
	}
	/// <summary>
	/// Shows the header on the UI canvas and the effects, sets the attack flag, turns off golden
	/// spawns during the attack, and starts the one-second tick chain.
	/// </summary>
	private void StartStackAttack()
	{
		try
		{
			stackAttackText = Instantiate(Resources.Load<GameObject>("StackAttackHeader"));
			stackAttackText.transform.SetParent(UICanvas.transform, false);
			stackAttackEffects = Instantiate(Resources.Load<GameObject>("StackAttackParticleEffect"));
			attack = true;
			Spawner.SpawnGoldenSmighty = false;
			stackAttackTimer = StartCoroutine(Timer(1, UpdataStackAttackCounter));
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Stack Attack"));
            Analytics.CustomEvent("Stack Attack", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
        }
		catch (Exception e)
		{
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Example: bonusDuration 5 ticks at 1 to 5 s with the counter going 4, 3, 2, 1, 0, and the
	/// attack stops at 5 s. A duration of 0 or less stops after the first tick.
	/// </summary>
	private void UpdataStackAttackCounter()
	{
		attackCounter--;
		if (attackCounter <= 0)
			StopStackAttack();
		else
			stackAttackTimer = StartCoroutine(Timer(1, UpdataStackAttackCounter));		
    }
	/// <summary>
	/// Stops the pending tick, the header's flashing, and every particle system under the effects
	/// object.
	/// </summary>
	private void PauseStackAttack()
	{
		StopCoroutine(stackAttackTimer);
		stackAttackText.GetComponent<FlashingText>().StopFlashing();
		ParticleSystem[] stackAttackEffectsParticels = stackAttackEffects.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < stackAttackEffectsParticels.Length; i++)
		{
			stackAttackEffectsParticels[i].Pause();
		}
	}
	private void UnPauseStackAttack()
	{
		stackAttackText.GetComponent<FlashingText>().StartFlashing();
		ParticleSystem[] stackAttackEffectsParticels = stackAttackEffects.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < stackAttackEffectsParticels.Length; i++)
		{
			stackAttackEffectsParticels[i].Play();
		}
		stackAttackTimer = StartCoroutine(Timer(1, UpdataStackAttackCounter));
	}
	/// <summary>
	/// Turns golden spawns back on and removes the attack visuals.
	/// </summary>
	private void StopStackAttack()
	{
		try
		{
			attack = false;
			Spawner.SpawnGoldenSmighty = true;
			Destroy(stackAttackText);
			Destroy(stackAttackEffects);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Picks the first rule whose range [stackMinSize, stackMaxSize) holds the stack count.
	/// Example: rules [0, 5) and [5, 10) with 5 pieces pick the second. If none match,
	/// Spawner.Rules keeps its old value.
	/// </summary>
	protected void UpdateSpawningRules()
	{
		for (int i = 0; i < data.gameData.settings.spawningRules.Length; i++)
		{
			if (data.playerData.smighties.Count >= data.gameData.settings.spawningRules[i].stackMinSize && data.playerData.smighties.Count < data.gameData.settings.spawningRules[i].stackMaxSize)
			{
				Spawner.Rules = data.gameData.settings.spawningRules[i];
				break;
			}
		}
	}
	/// <summary>
	/// Pauses before opening the dialogue so nothing moves or spawns behind it.
	/// </summary>
	private void OnPauseGame()
	{
		PauseGame(true);
		GameObject GamePauseDialogueTemplate = Instantiate(Resources.Load<GameObject>("GamePauseDialogue"));

		GamePauseDialogue GamePauseDialogue = GamePauseDialogueTemplate.GetComponent<GamePauseDialogue>();
		GamePauseDialogue.ModalDialogueController = ModalDialogueController.instance;
		GamePauseDialogue.ON_RESUME += OnGamePauseDialogueResume;
		GamePauseDialogue.ON_RESTART += OnGamePauseDialogueRestart;
		GamePauseDialogue.ON_QUIT += OnGamePauseDialogueQuit;
		ModalDialogueController.instance.open(
				GamePauseDialogueTemplate,
				0,
				ModalDialogueController.EModalAnimationDirection.Bottom,
				ModalDialogueController.EModalAnimationDirection.Bottom,
				LeanTweenType.easeInCubic,
				0.3f, 0.3f, 0.5f, false);
	}
	/// <summary>
	/// Detaches from the dialogue; after a game over the game stays paused, since the game-over
	/// dialogue drives what happens next.
	/// </summary>
	private void OnGamePauseDialogueResume(GamePauseDialogue dialogue)
	{
		try
		{
			RemoveGamePauseDialogueListeners(dialogue);

			if (!gameOver)
			{
				PauseGame(false);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Clearing and saving the stack and score makes the reloaded scene take the empty-stack branch
	/// of SpawnPlayerSmighties, starting fresh.
	/// </summary>
	private void OnGamePauseDialogueRestart(GamePauseDialogue dialogue)
	{
		try
		{
			RemoveGamePauseDialogueListeners(dialogue);
			RemoveEventListeners();
			data.playerData.smighties = new List<int>();
			data.playerData.score = 0;
			data.SavePlayerData();
			SceneManager.LoadScene("Game");
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Same reset as restart, but loads the landing scene instead.
	/// </summary>
	private void OnGamePauseDialogueQuit(GamePauseDialogue dialogue)
	{
		try
		{
			RemoveEventListeners();
			RemoveGamePauseDialogueListeners(dialogue);
			data.playerData.smighties = new List<int>();
			data.playerData.score = 0;
			data.SavePlayerData();
			SceneManager.LoadScene("Landing");
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	private void RemoveGamePauseDialogueListeners(GamePauseDialogue dialogue)
	{
		try
		{
			dialogue.ON_RESUME -= OnGamePauseDialogueResume;
			dialogue.ON_RESTART -= OnGamePauseDialogueRestart;
			dialogue.ON_QUIT -= OnGamePauseDialogueQuit;
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// The game-over flow is a coroutine so the dialogue can open after a short delay.
	/// </summary>
	private void OnGameOverEvent()
	{
		try
		{
			StartCoroutine(OnGameOver());
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Sets gameOver first so a resume cannot unpause. The online dialogue is offered only if a
	/// rewarded video is ready, the device is online and no reward was used this round.
	/// </summary>
	IEnumerator OnGameOver()
	{
		GameObject GameOverDialogueTemplate = null;
		gameOver = true;

		try
		{
			PauseGame(true);
			GameOverDialogueTemplate = (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable && !data.playerData.rewarded) ? Instantiate(Resources.Load<GameObject>("GameOverDialogueOnline")) : Instantiate(Resources.Load<GameObject>("GameOverDialogueOffline"));

			GameOverDialogue GameOverDialogue = GameOverDialogueTemplate.GetComponent<GameOverDialogue>();
			GameOverDialogue.ModalDialogueController = ModalDialogueController.instance;
			GameOverDialogue.ON_CONTINUE += OnGameOverDialogueContinue;
			GameOverDialogue.ON_RESTART += OnGameOverDialogueRestart;
			GameOverDialogue.ON_HOME += OnGameOverDialogueHome;

		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }

		// Gives the paused scene 0.3 s before the dialogue slides in.
		yield return new WaitForSeconds(0.3f);

		try
		{
			ModalDialogueController.instance.open(
					GameOverDialogueTemplate,
					0,
					ModalDialogueController.EModalAnimationDirection.Bottom,
					ModalDialogueController.EModalAnimationDirection.Bottom,
					LeanTweenType.easeInCubic,
					0.3f, 0.3f, 0.5f, false);
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Game Over")
                    .SetEventValue(data.playerData.score));

            Analytics.CustomEvent("Game Over", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Score", data.playerData.score },
                { "StackHight", data.playerData.smighties.Count },
            });
        }
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>
			{
                { "Category", "GAME" },
                { "Message", e.Message },
			});
        }

		yield return true;
	}
	/// <summary>
	/// Unhooks stack events so nothing scores or ends the game while the video plays;
	/// RewardApproved hooks them again.
	/// </summary>
	private void OnGameOverDialogueContinue(GameOverDialogue dialogue)
	{
		RemoveEventListeners();
		ShowRewardVideo();
	}
	private void ShowRewardVideo()
	{
		try
		{
			showingAd = true;
			ShowOptions options = new ShowOptions();
			options.resultCallback = new Action<ShowResult>(OnRewardVideoComplete);
			Advertisement.Show("rewardedVideo", options);
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Reward Video"));

            Analytics.CustomEvent("Reward Video", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
        }
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// A finished video closes the dialogue and resumes via RewardApproved. A failed or skipped one
	/// leaves gameOver set, the dialogue open and the reward unused.
	/// </summary>
	private void OnRewardVideoComplete(ShowResult resul)
	{
		try
		{
			switch (resul)
			{
				case UnityEngine.Advertisements.ShowResult.Finished:
					ModalDialogueController.instance.close();
					StartCoroutine(RewardApproved());
					break;
				case UnityEngine.Advertisements.ShowResult.Failed:
				case UnityEngine.Advertisements.ShowResult.Skipped:
					showingAd = false;
					gameOver = true;
					data.playerData.rewarded = false;
					data.SavePlayerData();
					break;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Waits 0.8 s and restores lives to 3. Marking rewarded true means the next game over this
	/// round offers only the offline dialogue. After 0.5 s it runs a 3-2-1 countdown at one-second
	/// steps, about 4.3 s in all, before unblocking, unpausing and rehooking events.
	/// </summary>
	IEnumerator RewardApproved()
	{

		yield return new WaitForSeconds(0.8f);

		try
		{

			showingAd = false;
			gameOver = false;
			data.playerData.rewarded = true;
			data.playerData.lives = 3;
			data.SavePlayerData();
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }

		yield return new WaitForSeconds(0.5f);


		CountDownText.text = "3";
		CountDownText.gameObject.SetActive(true);
		SoundManager.instance.Play("counter321_01", 0, 1f, ESoundChannel.FX);
		yield return new WaitForSeconds(1f);
		CountDownText.text = "2";
		SoundManager.instance.Play("counter321_01", 0, 1f, ESoundChannel.FX);
		yield return new WaitForSeconds(1f);
		CountDownText.text = "1";
		SoundManager.instance.Play("counter321_01", 0, 1f, ESoundChannel.FX);
		yield return new WaitForSeconds(1f);
		CountDownText.gameObject.SetActive(false);

		try
		{
			UIBlocker.Instance.BlockUI(false);
			PauseGame(false);
			AddEventListeners();
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Reward Video"));

            Analytics.CustomEvent("Reward Video", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
        }
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }

		yield return true;
	}
	/// <summary>
	/// Handles a play-on purchase: it consumes the product so it can be bought again, closes the
	/// dialogue, restores lives, unpauses and rehooks the stack events.
	/// </summary>
	private void OnGameOverDialogueContinuePurchased(object result)
	{
		try
		{
			IAPManager.OnPurchased -= OnGameOverDialogueContinuePurchased;
			IAPManager.OnFailed -= OnGameOverDialogueContinuePurchaseFaild;
			IAPManager.OnCanceled -= OnGameOverDialogueContinuePurchaseFaild;
			string id = string.Empty;
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			if (product.type == (int)EProductTypes.PlayOn)
			{
				IAPManager.Instance.ConsumeProduct(id);
				UIBlocker.Instance.BlockUI(false);
				ModalDialogueController.instance.close();
				data.playerData.lives = 3;
				data.SavePlayerData();
				PauseGame(false);
				AddEventListeners();
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("Play On Purchased"));

                Analytics.CustomEvent("Play On Purchased", new Dictionary<string, object>
                {
                    { "Category", "GAME" }
                });
            }
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// For a failed or cancelled play-on purchase it only unblocks the UI and rehooks events; the
	/// game stays paused with the dialogue open.
	/// </summary>
	private void OnGameOverDialogueContinuePurchaseFaild(object result)
	{
		try
		{
			IAPManager.OnPurchased -= OnGameOverDialogueContinuePurchased;
			IAPManager.OnFailed -= OnGameOverDialogueContinuePurchaseFaild;
			IAPManager.OnCanceled -= OnGameOverDialogueContinuePurchaseFaild;
			string id = string.Empty;
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			if (product.type == (int)EProductTypes.PlayOn)
			{
				UIBlocker.Instance.BlockUI(false);
				AddEventListeners();
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory("GAME")
                .SetEventAction("Play On Purchase Faild"));

                Analytics.CustomEvent("Play On Purchase Faild", new Dictionary<string, object>
                {
                    { "Category", "GAME" }
                });
            }
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Destroys the dialogue object, then clears the stack and score and reloads the game scene, as
	/// the pause-menu restart does.
	/// </summary>
	private void OnGameOverDialogueRestart(GameOverDialogue dialogue)
	{
		try
		{
			RemoveEventListeners();
			Destroy(dialogue.gameObject);
			data.playerData.smighties = new List<int>();
			data.playerData.score = 0;
			data.SavePlayerData();
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Restart Button"));

            Analytics.CustomEvent("Restart Button", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
            SceneManager.LoadScene("Game");
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Same reset as restart after game over, but goes to the landing scene.
	/// </summary>
	private void OnGameOverDialogueHome(GameOverDialogue dialogue)
	{
		try
		{
			RemoveEventListeners();
			Destroy(dialogue.gameObject);
			data.playerData.smighties = new List<int>();
			data.playerData.score = 0;
			data.SavePlayerData();
            GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder()
                    .SetEventCategory("GAME")
                    .SetEventAction("Home Button"));

            Analytics.CustomEvent("Home Button", new Dictionary<string, object>
            {
                { "Category", "GAME" }
            });
            SceneManager.LoadScene("Landing");
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	/// <summary>
	/// Ignored while any modal is open, so repeated back presses do not stack pause dialogues.
	/// </summary>
	private void OnAndroidBack()
	{
		try
		{
			if (ModalDialogueController.instance.count > 0)
				return;

			OnPauseGame();
		}
		catch (Exception e)
		{
			Debug.LogError(e);
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder()
                .SetExceptionDescription(e.Message));
            Analytics.CustomEvent("Error", new Dictionary<string, object>
            {
                { "Category", "GAME" },
                { "Message", e.Message },
            });
        }
	}
	private void OnDestroy()
	{
		RemoveEventListeners();
		data = null;
	}
	/// <summary>
	/// Unity calls this with true when the app goes to the background. It saves all data, and opens
	/// the pause dialogue only when not paused, no modal is open and no ad is showing.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			Data.getInstance().Save();
			if (!paused && ModalDialogueController.instance.count == 0 && !showingAd)
			{
				OnPauseGame();
			}
		}
	}
	/// <summary>
	/// Waits delay seconds and calls updateAction once; the bonus attack chains these calls into a
	/// once-per-second tick.
	/// </summary>
	IEnumerator Timer(float delay, Action updateAction)
	{
		yield return new WaitForSeconds(delay);
		updateAction();
	}
}
