/*
 * Drives the landing menu of a Unity scene. It wires the buttons on the main, themes, settings and
 * languages panels, swaps panels with transition animations, handles the no-ads purchase and
 * restore callbacks from IAPManager, and starts the game scene. Before each panel transition it
 * detaches the listeners, and it reattaches them in the transition-in callback, so input is
 * ignored while panels animate. currentScreen mirrors the target panel and tells the Android back
 * key which reverse transition to run. Persistent flags such as showAds, music and fx come from
 * the shared Data instance, and most handlers report errors to both Google Analytics and Unity
 * Analytics.
 */
using Mitatro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class LandingController : MonoBehaviour {

	//MainMenu Screen
	public Button PlayButton = null;
	public Button ThemeButton = null;
	public Button SettingsButton = null;
	public Button MoreGamesButton = null;
	public Button NoAdsButton = null;
	/// <summary>
	/// Each screen component exposes a transitionManager, and the sub-screens also expose the
	/// BackButton used below; on the main panel the back key opens the quit dialogue instead of a
	/// transition.
	/// </summary>
	public MainMenuScreen MainMenu = null;
	public ThemesScreen Themes = null;
	public SettingsScreen Settings = null;
	public LanguagesScreen Languages = null;
	public Image Background = null;
	
	/// <summary>
	/// Assigned in Start after the listeners are attached; Update and the handlers dereference it,
	/// so they rely on Start having reached that assignment.
	/// </summary>
	private Data data = null;

	enum EScreens {
		Main, Themes, Settings, Languages
	}
	/// <summary>
	/// Set before each transition starts, so it names the target panel even while the animation is
	/// still running; OnAndroidBack switches on it.
	/// </summary>
	private EScreens currentScreen = EScreens.Main;
	
	private void Start(){
		try{
			AddEventListeners();
			data = Data.getInstance();
			// Restores owned products only when billing is already initialized; otherwise a log
			// line is written and Update takes care of initialization.
			if(IAPManager.Instance.IsInitialized){
				IAPManager.Instance.RestoreProducts();
				Debug.Log("IAP INITIALIZED - ANDROID RESTORE");
			}else{
				Debug.Log("IAP NOT INITIALIZED - ANDROID RESTORE");
			}
			// OnPlayButtonClick sets NeverSleep before loading the game scene, so loading this
			// scene resets the screen timeout to the system setting.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			// The stored flags mean enabled, so they are negated: music true gives mute false.
			SoundManager.instance.MuteChannel(ESoundChannel.Music, !data.playerData.music);
			SoundManager.instance.MuteChannel(ESoundChannel.FX, !data.playerData.fx);
			// The check keeps the music loop from restarting from the beginning when this scene
			// loads while it is still playing.
			if (!SoundManager.instance.IsPlaying ("CheekyChap_LOOP")) {
				SoundManager.instance.Play ("CheekyChap_LOOP", true, true, 0.5f, ESoundChannel.Music);
			}
			// Hides the purchase button when ads are already off, whether from an earlier purchase
			// or a restore.
			if(data.playerData.showAds == false) {
				NoAdsButton.gameObject.SetActive(false);
			}
			LeanTween.alpha(Background.rectTransform, 1, 0.5f);
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void Update(){
		// Runs every frame. While billing is neither ready nor mid-initialization and a network is
		// reachable, it starts initialization with the product ids from Data, so a device that
		// starts offline initializes once it goes online.
		if(IAPManager.Instance.IsInitialized == false && IAPManager.Instance.IsInitializing == false && Application.internetReachability != NetworkReachability.NotReachable){
			IAPManager.Instance.Initialize(data.GetProductIds());
		}
	}
	
	/// <summary>
	/// Must be paired with RemoveEventListeners: each call adds one more subscription, so two calls
	/// without a removal between them would run each handler twice per click or event.
	/// </summary>
	private void AddEventListeners(){
		PlayButton.onClick.AddListener(OnPlayButtonClick);
		ThemeButton.onClick.AddListener(OnThemeButtonClick);
		SettingsButton.onClick.AddListener(OnSettingsButtonClick);
		Themes.BackButton.onClick.AddListener (OnThemeBackButton);
		NoAdsButton.onClick.AddListener(OnNoAdsButton);
		Settings.BackButton.onClick.AddListener(OnSettingsBackButton);
		Settings.LanguageButton.onClick.AddListener(OnSettingsLanguageButtonClick);
		Languages.BackButton.onClick.AddListener(OnLanguagesBackButton);
		MoreGamesButton.onClick.AddListener(OnMoreGamesButton);
		IAPManager.OnPurchased += OnNoAdsPurchased;
		IAPManager.OnFailed += OnNoAdsPurchaseFaild;
		IAPManager.OnCanceled += OnNoAdsPurchaseFaild;
		IAPManager.OnRestoreProduct += OnRestorePurchase;
		TouchDetector.OnKeyEscape += OnAndroidBack;
	}
	
	/// <summary>
	/// Removing every listener, including the back key and the IAP events, is what makes the menu
	/// ignore input during a transition. OnDestroy also calls it so the IAPManager and
	/// TouchDetector events stop pointing at this destroyed component.
	/// </summary>
	private void RemoveEventListeners(){
		PlayButton.onClick.RemoveListener(OnPlayButtonClick);
		ThemeButton.onClick.RemoveListener(OnThemeButtonClick);
		SettingsButton.onClick.RemoveListener(OnSettingsButtonClick);
		Themes.BackButton.onClick.RemoveListener (OnThemeBackButton);
		NoAdsButton.onClick.RemoveListener(OnNoAdsButton);
		Settings.BackButton.onClick.RemoveListener(OnSettingsBackButton);
		Settings.LanguageButton.onClick.RemoveListener(OnSettingsLanguageButtonClick);
		Languages.BackButton.onClick.RemoveListener(OnLanguagesBackButton);
		MoreGamesButton.onClick.RemoveListener(OnMoreGamesButton);
		IAPManager.OnPurchased -= OnNoAdsPurchased;
		IAPManager.OnFailed -= OnNoAdsPurchaseFaild;
		IAPManager.OnCanceled -= OnNoAdsPurchaseFaild;
		IAPManager.OnRestoreProduct -= OnRestorePurchase;
		TouchDetector.OnKeyEscape -= OnAndroidBack;
	}
	
	private void OnPlayButtonClick(){
		// The event value is 0 for touch controls and 1 for tilt, matching the Touch/Tilt string
		// sent to Unity Analytics.
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("Play Button Hit").SetEventLabel("Controls").SetEventValue(data.playerData.useAccelerometer == false ? 0 : 1));
		Analytics.CustomEvent("Play Button Hit", new Dictionary<string, object>(){
			{"Category", "MAIN"},
			{"Controls", data.playerData.useAccelerometer == false ? "Touch" : "Tilt"},
			{"Theme", data.GetSelectedTheme().name}
		});
		// Keeps the screen on during play; Start restores the system setting when this scene loads
		// again.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		SceneManager.LoadScene("Game");
	}
	
	private void OnThemeButtonClick(){
		try{
			// Listeners are removed first and re-added only after the themes panel finishes
			// transitioning in, so a second tap during the animation cannot start another
			// transition.
			RemoveEventListeners();
			currentScreen = EScreens.Themes;
			MainMenu.transitionManager.TransitionOut(() =>{
				Themes.transitionManager.TransitionIn(AddEventListeners);
			});
			GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("Themes Button Hit"));
			Analytics.CustomEvent("Themes Button Hit", new Dictionary<string, object>(){
				{"Category", "MAIN"}
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnThemeBackButton(){
		try{
			RemoveEventListeners();
			// Mirrors OnThemeButtonClick: the themes panel goes out, then the main menu comes in,
			// and the listeners are reattached at the end.
			currentScreen = EScreens.Main;
			Themes.transitionManager.TransitionOut(() =>{
				MainMenu.transitionManager.TransitionIn(AddEventListeners);
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnSettingsButtonClick(){
		try{
			RemoveEventListeners();
			currentScreen = EScreens.Settings;
			MainMenu.transitionManager.TransitionOut(() =>{
				Settings.transitionManager.TransitionIn(AddEventListeners);
			});
			GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("Settings Button Hit"));
			Analytics.CustomEvent("Settings Button Hit", new Dictionary<string, object>(){
				{"Category", "MAIN"}
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnSettingsBackButton(){
		try{
			RemoveEventListeners();
			currentScreen = EScreens.Main;
			Settings.transitionManager.TransitionOut(() =>{
				MainMenu.transitionManager.TransitionIn(AddEventListeners);
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnSettingsLanguageButtonClick(){
		try{
			RemoveEventListeners();
			// Languages is reached from Settings, so both entering and leaving it go through the
			// settings panel rather than the main menu.
			currentScreen = EScreens.Languages;
			Settings.transitionManager.TransitionOut(() =>{
				Languages.transitionManager.TransitionIn(AddEventListeners);
			});
			GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("Languages Button Hit"));
			Analytics.CustomEvent("Languages Button Hit", new Dictionary<string, object>(){
				{"Category", "MAIN"}
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnLanguagesBackButton(){
		try{
			RemoveEventListeners();
			currentScreen = EScreens.Settings;
			Languages.transitionManager.TransitionOut(() =>{
				Settings.transitionManager.TransitionIn(AddEventListeners);
			});
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnMoreGamesButton(){
		// Opens the store's publisher search through a market-scheme URI, then logs the tap.
		Application.OpenURL("market://search?q=pub:Lorlavia, LLC");
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("MoreGames Button Hit"));
		Analytics.CustomEvent("MoreGames Button Hit", new Dictionary<string, object>(){
			{"Category", "MAIN"}
		});
	}
	
	private void OnNoAdsButton(){
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("NoAds Button Hit"));
		Analytics.CustomEvent("NoAds Button Hit", new Dictionary<string, object>(){
			{"Category", "MAIN"}
		});
		// The UI stays blocked until a purchase, failure or cancel callback for the NoAds product
		// unblocks it.
		UIBlocker.Instance.BlockUI(true);
		// Looks up the product whose type is NoAds and passes its id to the store.
		IAPManager.Instance.BuyProduct(data.GetProductByType(EProductTypes.NoAds).id);
	}
	
	
	private void OnNoAdsPurchased(System.Object result){
		try{
			string id = string.Empty;
			// The SKU says which product completed; only NoAds products are acted on here, and
			// other product types pass through untouched.
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			// product.type is stored as an int, so the enum is cast for the comparison.
			if(product.type == (int)EProductTypes.NoAds){
				UIBlocker.Instance.BlockUI(false);
				// Saving before the button is hidden keeps the no-ads state across restarts; Start
				// reads showAds to hide the button on the next launch.
				data.playerData.showAds = false;
				data.Save();
				NoAdsButton.gameObject.SetActive(false);
				GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("NoAds Purchased"));
				Analytics.CustomEvent("NoAds Purchased", new Dictionary<string, object>(){
					{"Category", "MAIN"}
				});
			}
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	/// <summary>
	/// Shared by the OnFailed and OnCanceled events; it only lifts the UI block and logs, leaving
	/// showAds unchanged.
	/// </summary>
	private void OnNoAdsPurchaseFaild(System.Object result){
		try{
			string id = string.Empty;
			BillingResult billingResult = result as BillingResult;
			id = billingResult.Purchase.SKU;
			Product product = data.GetProductById(id);
			if(product.type == (int)EProductTypes.NoAds){
				UIBlocker.Instance.BlockUI(false);
				GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("MAIN").SetEventAction("NoAds Purchase Faild"));
				Analytics.CustomEvent("NoAds Purchase Faild", new Dictionary<string, object>(){
					{"Category", "MAIN"}
				});
			}
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnRestorePurchase(System.Object result){
		try{
			string id = string.Empty;
			// Restore callbacks carry a GooglePurchaseTemplate rather than a BillingResult, so the
			// SKU is read from it directly.
			GooglePurchaseTemplate billingResult = result as GooglePurchaseTemplate;
			id = billingResult.SKU;
			Product product = data.GetProductById(id);
			//NoAds
			try{
				if(product.type == (int)EProductTypes.NoAds){
					data.playerData.showAds = false;
					NoAdsButton.gameObject.SetActive(false);
					// Saves player data and game info as two separate calls instead of the single
					// Save used by the purchase handler.
					data.SavePlayerData();
					data.SaveGameInfo();
				}
			}catch(System.Exception e){
				Debug.LogError(e);
			}
			try{
				if(product.type == (int)EProductTypes.Consume){
					// A restored product of the Consume type is passed back to IAPManager by id to
					// be consumed.
					IAPManager.Instance.ConsumeProduct(product.id);
				}
			}catch(System.Exception e){
				Debug.LogError(e);
			}
		}catch(System.Exception e){
			Debug.LogError(e);
			GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
			Analytics.CustomEvent("Error", new Dictionary<string, object>(){
				{"Category", "MAIN"},
				{"Message", e.Message}
			});
		}
	}
	
	private void OnAndroidBack(){
		// While any modal dialogue is open, the back key does nothing here.
		if(ModalDialogueController.instance.count > 0){
			return;
		}
		// Each sub-panel steps back one level: languages goes to settings, and settings and themes
		// go to main.
		switch(currentScreen){
			case EScreens.Languages:
			OnLanguagesBackButton();
			break;
			case EScreens.Settings:
			OnSettingsBackButton();
			break;
			case EScreens.Themes:
			OnThemeBackButton();
			break;
			default:
			// On the main panel the back key opens a quit confirmation loaded from Resources; only
			// its yes event is subscribed, and it quits the application.
			GameObject go = Instantiate(Resources.Load<GameObject>("QuitGameDialogue"));
			QuitGameDialogue qdg = go.GetComponent<QuitGameDialogue>();
			qdg.ModalDialogueController = ModalDialogueController.instance;
			qdg.ON_YES += delegate(QuitGameDialogue dispather){
				Application.Quit();
			};
			// The dialogue is shown through ModalDialogueController.instance, the same controller
			// whose count the check at the top reads.
			ModalDialogueController.instance.open(go, 0, ModalDialogueController.EModalAnimationDirection.Bottom, ModalDialogueController.EModalAnimationDirection.Bottom, LeanTweenType.easeInCubic, 0.3f, 0.3f, 0.5f, false);
			break;
		}
	}

	void OnDestroy() {
		// Unsubscribes from the IAPManager and TouchDetector events and clears the Data reference
		// when the scene is torn down.
		RemoveEventListeners ();
		data = null;
	}
}
