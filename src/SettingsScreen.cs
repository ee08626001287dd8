/*
 * Drives the settings screen: toggles for music, sound effects, notifications and tilt controls, a
 * language label, purchase restore, a game services button and two external pages. Awake wires all
 * listeners, and Start copies saved player values into the toggles. Each toggle handler writes the
 * new value back to player data and saves it at once. Restore and game services are asynchronous:
 * the click starts a request and static manager events report the outcome. OnDestroy removes the
 * listeners again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mitatro;

public class SettingsScreen : MonoBehaviour 
{
    public TransitionManager transitionManager;

    public Button BackButton;
    public ToggleSpriteButton MusicButton;
    public ToggleTextButton MusicTextButton;
    public ToggleSpriteButton FxButton;
    public ToggleTextButton FxTextButton;
    public ToggleSpriteButton PushNotificationsButton;
    public ToggleTextButton ControlsButton;
    public Button LanguageButton;
    public Button RestoreButton;
    public Button GameCenterButton;
    public Button TermsOfUseButton;
    public Button PrivacyPolicyButton;

    public TranslatedText GameCenterLabel;

    Data data;

    void Awake()
    {
        transitionManager = GetComponent<TransitionManager>();
        data = Data.getInstance();
        AddEventListeners();
        // Sets the game services button art and label key at runtime, then refreshes the label so
        // the new key is translated immediately.
        GameCenterButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("BTN_GameServices");
        GameCenterLabel.TranslationKey = "_googlePlayLabel";
        GameCenterLabel.UpdateTranslation();

        // Destroy takes effect at the end of the frame, so RestoreButton is still valid when
        // AddEventListeners uses it just before.
        Destroy(RestoreButton.transform.parent.gameObject);
        
    }

    void AddEventListeners()
    {
        ControlsButton.ON_CLICK += OnCotrolsButton;
        MusicButton.ON_CLICK += OnMusicButton;
        FxButton.ON_CLICK += OnFxButton;
        PushNotificationsButton.ON_CLICK += OnNotificationsButton;
        RestoreButton.onClick.AddListener(OnRestoreButton);
        GameCenterButton.onClick.AddListener(OnGameCenterButton);
        PrivacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButton);
        TermsOfUseButton.onClick.AddListener(OnTermsOfUseButton);
        // Static events outlive this screen, so each static subscription here has a matching
        // removal in RemoveEventListeners. Without that, the events would keep calling into a
        // destroyed screen.
        TranslationManager.OnDefaultLanguageChanged += OnLanguageChanged;
        IAPManager.OnRestoreComplete += OnRestoreComplete;
        IAPManager.OnRestoreFaild += OnRestoreFaild;
        GCManager.OnNotInitialized += OnGameCenterNotInitialized;
        GCManager.OnInitializationError += OnGameCenterNotInitialized;
        // The handler also removes itself after the first success; removing it again in
        // RemoveEventListeners does nothing, since removing an absent delegate is a no-op.
        GCManager.OnInitialized += OnAndroidGCInitialised;
    }

    void RemoveEventListeners()
    {
        ControlsButton.ON_CLICK -= OnCotrolsButton;
        MusicButton.ON_CLICK -= OnMusicButton;
        FxButton.ON_CLICK -= OnFxButton;
        PushNotificationsButton.ON_CLICK -= OnNotificationsButton;
        RestoreButton.onClick.RemoveAllListeners();
        PrivacyPolicyButton.onClick.RemoveListener(OnPrivacyPolicyButton);
        TermsOfUseButton.onClick.RemoveListener(OnTermsOfUseButton);
        TranslationManager.OnDefaultLanguageChanged -= OnLanguageChanged;
        IAPManager.OnRestoreComplete -= OnRestoreComplete;
        IAPManager.OnRestoreFaild -= OnRestoreFaild;
        GCManager.OnNotInitialized -= OnGameCenterNotInitialized;
        GCManager.OnInitializationError -= OnGameCenterNotInitialized;
        GCManager.OnInitialized -= OnAndroidGCInitialised;
    }
	
	void Start () 
	{
        // Start runs after Awake, so every toggle shows the saved value before any click handler
        // can write it back.
        MusicButton.Condition = data.playerData.music;
        MusicTextButton.Condition = data.playerData.music;
        FxButton.Condition = data.playerData.fx;
        FxTextButton.Condition = data.playerData.fx;
        PushNotificationsButton.Condition = data.playerData.notifications;
        ControlsButton.Condition = data.playerData.useAccelerometer;
        // Reuses the language handler to show the saved language's description on the language
        // button.
        OnLanguageChanged(data.playerData.currentLanguage);
	}

    #region eventlisteners
    void OnMusicButton(ToggleSpriteButton dispatcher)
    {
        // Stores the toggle's own Condition as read when ON_CLICK fires. The music channel is
        // muted when music is false, so Condition true means sound on.
        data.playerData.music = MusicButton.Condition;
        SoundManager.instance.MuteChannel(ESoundChannel.Music, !data.playerData.music);
        data.SavePlayerData();
    }

    void OnFxButton(ToggleSpriteButton dispatcher)
    {
        data.playerData.fx = FxButton.Condition;
        SoundManager.instance.MuteChannel(ESoundChannel.FX, !data.playerData.fx);
        data.SavePlayerData();
    }

    void OnNotificationsButton(ToggleSpriteButton dispatcher)
    {
        data.playerData.notifications = PushNotificationsButton.Condition;
        // Only stored and saved; nothing on this screen acts on the notifications value.
        data.SavePlayerData();
    }

    void OnCotrolsButton(ToggleTextButton dispatcher)
    {
        data.playerData.useAccelerometer = ControlsButton.Condition;
        data.SavePlayerData();
    }

    void OnLanguageChanged(Language language)
    {
        LanguageButton.GetComponentInChildren<TextMeshProUGUI>().text = language.description;
    }

    void OnRestoreButton()
    {
        // Blocks input until OnRestoreComplete or OnRestoreFaild unblocks it.
        UIBlocker.Instance.BlockUI(true);
        IAPManager.Instance.RestoreProducts();
    }

    void OnRestoreComplete( object result)
    {
        UIBlocker.Instance.BlockUI(false);
    }

    void OnRestoreFaild( object result)
    {
        UIBlocker.Instance.BlockUI(false);
    }
    void OnGameCenterButton()
    {
        try
        {
            // A click on an uninitialized service only starts initialization. The dialog then
            // opens from OnAndroidGCInitialised, or an error message shows from
            // OnGameCenterNotInitialized.
            if (GCManager.GetInstance().IsInitialized)
            {
                ShowAndroidGCDialogue();
            }
            else
            {
                GCManager.GetInstance().Initialize();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
    }
    void OnGameCenterNotInitialized()
    {
        // Both the not-initialized and the initialization-error events land here and show a native
        // message with the translated label and error text.
        AndroidMessage.Create(TranslationManager.Instance.GetTranslationContent("_googlePlayLabel"), TranslationManager.Instance.GetTranslationContent("_gameCenterError"));
    }

    void ShowAndroidGCDialogue()
    {
        // Builds the dialog from a resource prefab and gives it the shared modal controller, which
        // then opens it sliding in from the bottom.
        GameObject dialog = Instantiate(Resources.Load<GameObject>("AndroidGameServicesDialogue"));
        AndroidGameServicesDialogue dialogueAndroid = dialog.GetComponent<AndroidGameServicesDialogue>();
        dialogueAndroid.ModalDialogueController = ModalDialogueController.instance;
        ModalDialogueController.instance.open(dialog, 0.0f, ModalDialogueController.EModalAnimationDirection.Bottom, ModalDialogueController.EModalAnimationDirection.Bottom, LeanTweenType.easeInCubic, 0.3f, 0.3f,0.5f, false);
    }

    void OnAndroidGCInitialised()
    {
        // Unsubscribes first so later initialization events do not open the dialog again, then
        // sets and saves the androidGC flag.
        GCManager.OnInitialized -= OnAndroidGCInitialised;
        data.playerData.androidGC = true;
        data.SavePlayerData();
        ShowAndroidGCDialogue();
    }

    void OnTermsOfUseButton()
    {
        // Opens the page through the platform's default URL handler.
        Application.OpenURL("https://www.studio.example/terms-of-use");
    }

    void OnPrivacyPolicyButton()
    {
        Application.OpenURL("https://www.studio.example/privacy-policy");
    }

    #endregion

    void OnDestroy()
    {
        RemoveEventListeners();
    }
}
