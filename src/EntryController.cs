/*
 * Runs the app's startup sequence and hands off to the "Landing" scene. After a short delay the
 * logo transition plays in, then this class subscribes to the static Data events and loads stored
 * data. A first run or a data-version mismatch fetches config.xml from streaming assets, builds
 * GameData from it, and reloads Data, so OnDataLoaded runs again. When the versions match, it sets
 * up translations, purchases, push notifications and, if enabled, the GC manager, then preloads
 * assets through a chain of callbacks: smighties, then the selected theme, then two images.
 * Finally "Landing" loads in the background and is activated only after the logo transition-out
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

using Mitatro;

public class EntryController : MonoBehaviour {

	/// <summary>
	/// Drives the start and the end of the sequence: its in-transition callback calls Initialize,
	/// and its out-transition callback calls Enter.
	/// </summary>
	public Transition LogoTransition;

	private string gameConfigUrl;
	private Data data;

	private Scene LandingScene;
	/// <summary>
	/// Kept so Enter can release the scene activation that PreloadLandingScene holds back.
	/// </summary>
	private AsyncOperation LandingAsyncOperation;
	
	private void Awake () {
		Application.targetFrameRate = 60;
		this.gameConfigUrl = AssetsPreloader.StreamingAssetsUrl + "/config.xml";

		// The second argument turns test mode off.
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);
	}
	
	private void Start () {
		// Waits half a second before the logo animation starts.
		LeanTween.delayedCall(0.5f, DelayedStart);
	}

	private void DelayedStart(){
		this.LogoTransition.TransitionIn (this.Initialize);
	}

	private void Initialize(){
		// Listeners must be attached before Load, because Load reports its result only through
		// these events.
		this.AddEventListeners ();
		this.data = Data.getInstance ();
		this.data.Load ();
	}

	private void AddEventListeners(){
		Data.OnLoaded += OnDataLoaded;
		Data.OnNotInitialized += OnFirstRun;
		Data.OnRebuildGameData += OnRebuildGameData;
		Data.OnRebuildPlayerData += OnRebuildPlayerData;
	}

	/// <summary>
	/// The Data events are static, so without unsubscribing they would keep calling into this
	/// destroyed object.
	/// </summary>
	private void OnDestroy(){
		this.RemoveEventListeners ();
	}

	private void RemoveEventListeners(){
		Data.OnLoaded -= OnDataLoaded;
		Data.OnNotInitialized -= OnFirstRun;
		Data.OnRebuildGameData -= OnRebuildGameData;
		Data.OnRebuildPlayerData -= OnRebuildPlayerData;
	}

	/// <summary>
	/// Polls the download once per frame until it is done, then parses the text. A parse failure is
	/// logged and reported, and the callback is not called. Because the callback runs inside the
	/// try, its own exceptions are caught and reported here as well.
	/// </summary>
	private IEnumerator LoadConfig(string configUrl, System.Action<XmlNode> callback = null){
		WWW loader = new WWW(configUrl);
		while(!loader.isDone){
			yield return false;
		}
		try {
			XmlDocument xml = new XmlDocument();
			// With a null resolver, external DTDs and entities in the config are not fetched.
			xml.XmlResolver = null;
			xml.LoadXml(loader.text);
			if(callback != null){
				// The callback gets the document's first child node, not the document itself.
				callback.Invoke(xml.FirstChild);
			}
		} catch (System.Exception e) {
			Debug.LogError (e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent ("Error", new Dictionary<string, object> {
				{ "Category", "ENTRY" },
				{ "Message", e.Message }
			});
		}
		yield return true;
	}

	private void OnFirstRun(GameData gameData){
		StartCoroutine (this.LoadConfig (this.gameConfigUrl, this.InitializeGameData));
	}

	private void InitializeGameData(XmlNode config){
		try {
			GameData gameData = GameData.serialize(config);

			// Themes are seeded only when the player has none, and only then is an install event
			// logged. For example, config themes with ids 1, 2 and 3 give three player themes, and
			// only id 1 is selected and purchased.
			if (data.playerData.themes.Count == 0) {
				for (int i = 0; i < gameData.themes.Length; i++) {
					PlayerTheme playerTheme = new PlayerTheme();
					playerTheme.id = gameData.themes[i].id;
					if(playerTheme.id == 1){
						playerTheme.selsected = true;
						playerTheme.purchased = true;
					}
					this.data.playerData.themes.Add(playerTheme);
				}

				GoogleAnalyticsSingletone.Instance.LogEvent (new EventHitBuilder ().SetEventCategory ("ENTRY").SetEventAction ("Game Install").SetEventLabel (Application.platform.ToString()));
				Analytics.CustomEvent ("Game Install", new Dictionary<string, object> {{ "Category", "ENTRY" }, { "Platform", Application.platform.ToString() } });
			}
			this.data.Update (gameData);
			// Reloading raises a Data event again, so control returns to one of the handlers
			// above.
			this.data.Load ();
		} catch (System.Exception e) {
			Debug.LogError (e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent ("Error", new Dictionary<string, object> {
				{ "Category", "ENTRY" },
				{ "Message", e.Message }
			});
		}
	}

	private void OnDataLoaded(GameData gameData){
		if (this.data.gameInfo.dataVersion != this.data.dataVersion) {
			try {
				// This try only covers starting the coroutine. Exceptions thrown inside the
				// delegate are caught and reported by LoadConfig. Once the version stamp is saved,
				// the Load at the end leads to OnDataLoaded taking the else branch.
				StartCoroutine(this.LoadConfig(this.gameConfigUrl, delegate(XmlNode config) {
					gameData = GameData.serialize(config);
					this.data.Update(gameData);
					this.RebuildPlayerData();
					this.data.gameInfo.dataVersion = this.data.dataVersion;
					this.data.SaveGameInfo();
					this.data.Save();
					this.data.Load ();
				}));
			} catch (System.Exception e) {
				Debug.LogError (e);
				GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
				Analytics.CustomEvent("Error", new Dictionary<string, object> {
					{ "Category", "ENTRY" },
					{ "Message", e.Message }
				});
			}
		} else {
			try{
				this.InitializeTranslationManager();
				this.InitializeIAPManager();
				this.InitializeOneSignal();
				
				if(this.data.playerData.androidGC){
					GCManager.GetInstance().Initialize();
				}

				// Starts the preload chain for the selected theme's smighties; it continues in
				// OnSmightiesLoaded.
				AssetsPreloader.Instance.preloadSmighties(this.data.GetSmightiesByThemeId(this.data.GetSelectedTheme().id).ToArray(), this.OnSmightiesLoaded);
			} catch ( System.Exception e) {
				Debug.LogError (e);
				GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
				Analytics.CustomEvent("Error", new Dictionary<string, object> {
					{ "Category", "ENTRY" },
					{ "Message", e.Message }
				});
			}
		}
	}

	private void OnRebuildGameData(GameData gameData){
		StartCoroutine (this.LoadConfig (this.gameConfigUrl, delegate(XmlNode config) {
			gameData = GameData.serialize(config);
			this.data.Update(gameData);
			this.data.Load();
		}));
	}

	private void OnRebuildPlayerData(PlayerData playerData){
		this.RebuildPlayerData ();
		this.data.Load ();
	}

	/// <summary>
	/// Rebuilds player data from the XML string stored in gameInfo.consciousness. A missing
	/// achievements object is created. If the theme count differs from the game data's, any theme
	/// that has no player entry is added unowned. For example, with 2 player themes and 3 game
	/// themes, the missing one is added. Both the player data and the game info are then saved.
	/// </summary>
	private void RebuildPlayerData(){
		try {
			XmlDocument xmlDoc = new XmlDocument (); 
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml (this.data.gameInfo.consciousness);
			this.data.playerData = PlayerData.serialize(xmlDoc.DocumentElement);

			if(this.data.playerData.achievements == null){
				this.data.playerData.achievements = new PlayerAchievements();
			}

			if(this.data.playerData.themes.Count != this.data.gameData.themes.Length){
				for (int i = 0; i < this.data.gameData.themes.Length; i++) {
					PlayerTheme playerTheme = this.data.GetPlayerThemeById(this.data.gameData.themes[i].id);
					if (playerTheme == null) {
						playerTheme = new PlayerTheme();
						playerTheme.id = this.data.gameData.themes[i].id;

						this.data.playerData.themes.Add(playerTheme);
					}
				}
			}
			
			this.data.SavePlayerData ();
			this.data.SaveGameInfo ();

			GoogleAnalyticsSingletone.Instance.LogEvent (new EventHitBuilder ().SetEventCategory ("ENTRY").SetEventAction ("Rebuild Game Data"));
			Analytics.CustomEvent ("Rebuild Game Data", new Dictionary<string, object> { { "Category", "ENTRY" } });
		} catch (System.Exception e) {
			Debug.LogError (e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object> {
				{ "Category", "ENTRY" },
				{ "Message", e.Message }
			});
		}
	}

	private void OnSmightiesLoaded(Smighty[] smighties){

		AssetsPreloader.Instance.preloadTheme(this.data.GetSelectedTheme(), this.OnThemeLoaded);
	}

	private void OnThemeLoaded(Theme theme){
		
		AssetsPreloader.Instance.preloadAssets(new List<string> { Application.streamingAssetsPath +"/Assets/MainMenu.png", Application.streamingAssetsPath +"/Assets/Logo.png" }, this.OnAditionalAssetsLoaded);
	}

	private void OnAditionalAssetsLoaded(){
		StartCoroutine (this.PreloadLandingScene ());
	}

	private IEnumerator PreloadLandingScene(){
		SceneManager.sceneLoaded += OnLandingSceneLoaded;
		this.LandingAsyncOperation = SceneManager.LoadSceneAsync ("Landing");
		this.LandingAsyncOperation.allowSceneActivation = false;
		// With activation held back, Unity's async load stops at progress 0.9, so reaching 0.9
		// means everything is loaded except activation.
		while (this.LandingAsyncOperation.progress < 0.9f) {
			yield return new WaitForEndOfFrame ();
		}
		this.LogoTransition.TransitionOut (this.Enter);

	}

	/// <summary>
	/// sceneLoaded fires only once activation is allowed in Enter. The handler removes itself, so
	/// it runs once.
	/// </summary>
	private void OnLandingSceneLoaded(Scene scene, LoadSceneMode mode){
		SceneManager.sceneLoaded -= OnLandingSceneLoaded;
		this.LandingScene = scene;
	}

	private void Enter(){
		// Accelerometer play gets no input from touch, so the screen is kept from dimming.
		if (this.data.playerData.useAccelerometer) {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		this.LandingAsyncOperation.allowSceneActivation = true;
	}

	/// <summary>
	/// Picks the language in this order: the player's saved language, then a language whose name
	/// equals Unity's SystemLanguage name (for example "English"), then the language with code
	/// "en". The result is stored back on the player data.
	/// </summary>
	private void InitializeTranslationManager(){
		try {
			Debug.Log("INITIALIZE TRANSLATION MANAGER ");
			TranslationManager.Instance.AddLanguages (this.data.gameData.languages);
			TranslationManager.Instance.AddTranslations (this.data.gameData.translations);
			if(this.data.playerData.currentLanguage != null){
				TranslationManager.Instance.DefaultLanguage = this.data.playerData.currentLanguage;
			}else{
				SystemLanguage systemLanguage = Application.systemLanguage;
				string systemLanguageName = systemLanguage.ToString ();
				Debug.Log("UNITY SYSTEM LANGUAGE - " + systemLanguage.ToString ());
				Language currentLanguage = TranslationManager.Instance.GetLanguageByName (systemLanguageName);
				if (currentLanguage != null) {
					Debug.Log("TranslationManager - SYSTEM LANGUAGE DETECTED");
					TranslationManager.Instance.DefaultLanguage = currentLanguage;
				} else {
					TranslationManager.Instance.DefaultLanguage = TranslationManager.Instance.GetLanguage("en");
				}	
				this.data.playerData.currentLanguage = TranslationManager.Instance.DefaultLanguage;		
			}
		} catch (System.Exception e) {
			Debug.LogError (e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object> {
				{ "Category", "ENTRY" },
				{ "Message", e.Message }
			});
		}
	}

	private void InitializeIAPManager(){
		try {
			Debug.Log ("IAP MANAGER INITIALIZE");
			// Prevents a second initialization if OnDataLoaded runs again while IAP is already
			// initialized or still initializing.
			if (IAPManager.Instance.IsInitialized || IAPManager.Instance.IsInitializing) {
				Debug.Log ("IAP MANAGER ALREADY INTIALIZED");
				return;
			}
			IAPManager.Instance.Initialize (this.data.GetProductIds ());
			IAPManager.Instance.ShowNativeErrorDialogues = true;
		} catch (System.Exception e) {
			Debug.LogError (e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent ("Error", new Dictionary<string, object> {
				{ "Category", "ENTRY" },
				{ "Message", e.Message }
			});
		}
	}

	private void InitializeOneSignal(){
		OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", null).HandleNotificationOpened(HandleNotificationOpened).EndInit ();
		Debug.Log ("INITIALIZE OneSignal");
	}

	private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
	}
}
