/*
 * Drives the Landing scene's menu: buttons are pressed by name through Click, Escape through Back,
 * and each check reads the screens, the saved player data or the logged service calls. A screen
 * counts as shown only when it sits exactly at its Transition's on-screen position, so the frames
 * after each click must let the move finish. Purchases are either placed in the purchase manager's
 * inventory before Boot or reported through Paid after a buy starts, and Restart followed by Boot
 * checks what was saved.
 */
using System;
using System.IO;
using Mitatro;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The main menu of the Landing scene, its screens, settings, languages, themes and remove ads.
public class MenuTests : GameTest
{
	static LandingController Landing { get { return Object.FindObjectOfType<LandingController>(); } }

	static bool Shown(Component screen)
	{
		// Unity's Vector3 equality allows only a tiny difference, so a screen that is still moving
		// counts as not shown.
		return screen.transform.position == screen.GetComponent<Transition>().OnScreenPosition;
	}

	static void Back(float seconds = 1.5f)
	{
		// The key is held for one frame and then released, so it counts as a single press before
		// the move runs.
		Input.keys.Add(KeyCode.Escape);
		Frames(1f / 60f);
		Input.keys.Remove(KeyCode.Escape);
		Frames(seconds);
	}

	// The volume a new sound gets on the channel: 0 while the channel is muted.
	static float Volume(ESoundChannel channel)
	{
		// The newest AudioSource under the sound manager is taken to be the one this call started.
		SoundManager.instance.Play("Probe", 0, 1f, channel);
		AudioSource[] sources = SoundManager.instance.GetComponentsInChildren<AudioSource>();
		return sources[sources.Length - 1].volume;
	}

	static void Paid(string sku)
	{
		// Reports a finished purchase of the given SKU to the purchase manager, as the store would
		// after a buy.
		AndroidInAppPurchaseManager.ActionProductPurchased(new BillingResult(0, "OK", new GooglePurchaseTemplate { SKU = sku }));
	}

	static string Text(Component c) { return c.GetComponentInChildren<TextMeshProUGUI>().text; }

	[Fact]
	public void ScreensComeInAndGoOutThroughTheirButtons()
	{
		Boot();
		LandingController lc = Landing;
		Assert.True(Shown(lc.MainMenu));

		Click("ThemeButton");
		Assert.True(Shown(lc.Themes));
		Assert.False(Shown(lc.MainMenu));
		Click("Themes/BackButton");
		Assert.True(Shown(lc.MainMenu));
		Assert.False(Shown(lc.Themes));

		Click("SettingsButton");
		Assert.True(Shown(lc.Settings));
		Click("LanguageButton");
		Assert.True(Shown(lc.Languages));
		Assert.False(Shown(lc.Settings));
		// Each Back button leads one level up: from Languages to Settings, and from Settings to
		// the main menu.
		Click("Languages/BackButton");
		Assert.True(Shown(lc.Settings));
		Click("Settings/BackButton");
		Assert.True(Shown(lc.MainMenu));
		Assert.False(Shown(lc.Settings));
	}

	[Fact]
	public void BackGoesBackAndOnTheMainMenuAsksToQuit()
	{
		Boot();
		LandingController lc = Landing;
		Click("ThemeButton");
		Back();
		Assert.True(Shown(lc.MainMenu));
		Click("SettingsButton");
		Click("LanguageButton");
		Back();
		Assert.True(Shown(lc.Settings));
		Back();
		Assert.True(Shown(lc.MainMenu));

		Back();
		Assert.NotNull(Object.FindObjectOfType<QuitGameDialogue>());
		Click("NoButton");
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.False(Host.QuitRequested);
		Assert.True(Shown(lc.MainMenu));

		// With the dialogue open, Back is the dialogue's: it closes it and opens no other.
		Back();
		Back();
		Assert.Equal(0, ModalDialogueController.instance.count);
		Assert.False(Host.QuitRequested);

		// A third press opens the dialogue again, and Yes records a quit request.
		Back();
		Click("YesButton");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void MoreGamesTermsAndPrivacyOpenTheirAddresses()
	{
		Boot();
		Click("MoreGamesButton");
		Click("SettingsButton");
		Click("TermsOfUseButton");
		Click("PrivacyPolicyButton");
		// The three buttons open their addresses in this order, as Host records them.
		Assert.Equal(new[] { "market://search?q=pub:Lorlavia, LLC", "https://www.studio.example/terms-of-use", "https://www.studio.example/privacy-policy" }, Host.OpenedURLs);
	}

	[Fact]
	public void SettingsTogglesApplyAndAreSavedForTheNextStart()
	{
		Boot();
		Click("SettingsButton");
		// Each toggle is pressed once from its starting value, with a tenth of a second between
		// presses.
		foreach (string toggle in new[] { "MusicButton", "FxButton", "PushNotificationsButton", "ControlsButton" })
			Click(toggle, 0.1f);

		PlayerData player = Data.getInstance().playerData;
		Assert.False(player.music);
		Assert.False(player.fx);
		Assert.True(player.notifications);
		Assert.True(player.useAccelerometer);
		Assert.Equal(0f, Volume(ESoundChannel.Music));
		Assert.Equal(0f, Volume(ESoundChannel.FX));
		Assert.Equal("Off", Text(Find("MusicButton")));
		Assert.Equal("Tilt", Text(Find("ControlsButton")));

		// After a fresh start the toggles, their labels and the muting come back from the saved
		// player data.
		Restart();
		Boot();
		SettingsScreen ss = Object.FindObjectOfType<SettingsScreen>();
		Assert.False(ss.MusicButton.Condition);
		Assert.False(ss.FxButton.Condition);
		Assert.True(Data.getInstance().playerData.notifications);
		Assert.True(ss.ControlsButton.Condition);
		Assert.Equal("Off", Text(ss.FxButton));
		Assert.Equal("Tilt", Text(ss.ControlsButton));
		Assert.Equal(0f, Volume(ESoundChannel.Music));

		Click("SettingsButton");
		// Pressing Music again turns it on, and new music plays at full volume.
		Click("MusicButton", 0.1f);
		Assert.True(Data.getInstance().playerData.music);
		Assert.Equal(1f, Volume(ESoundChannel.Music));
	}

	[Fact]
	public void GameServicesSignInThenTheDialogueShowsLeaderboardAndAchievements()
	{
		Boot();
		Click("SettingsButton");
		Click("GameCenterButton");
		Assert.True(Data.getInstance().playerData.androidGC);
		Assert.NotNull(Object.FindObjectOfType<AndroidGameServicesDialogue>());

		string log = Output(() => {
			// The two buttons call the game services, which log what they show.
			Click("LeaderboardButton", 0.1f);
			Click("AchievementsButton", 0.1f);
		});
		Assert.Contains("Google Play: show leaderboards", log);
		Assert.Contains("Google Play: show achievements", log);

		// Back closes only the dialogue, and the Settings screen stays.
		Back();
		Assert.Null(Object.FindObjectOfType<AndroidGameServicesDialogue>());
		Assert.True(Shown(Landing.Settings));

		// Signed in already: the dialogue opens at once.
		Find("GameCenterButton").onClick.Invoke();
		Assert.NotNull(Object.FindObjectOfType<AndroidGameServicesDialogue>());
	}

	[Fact]
	public void OfflineTheSignInFailsWithTheTranslatedError()
	{
		Boot();
		// With no network the sign-in fails, the error is logged in the current language and
		// androidGC stays false.
		Application.internetReachability = NetworkReachability.NotReachable;
		Click("SettingsButton");
		string log = Output(() => Click("GameCenterButton"));
		Assert.Contains("Google Play Games: Could not sign in.\nPlease try again later.", log);
		Assert.Null(Object.FindObjectOfType<AndroidGameServicesDialogue>());
		Assert.False(Data.getInstance().playerData.androidGC);
	}

	[Fact]
	public void ChoosingALanguageTranslatesTheMenuAndIsSaved()
	{
		Boot();
		Click("SettingsButton");
		Click("LanguageButton");
		// The second language button selects code de, and the menu's texts, the theme names and
		// the toggle labels are translated at once.
		Click("LanguageButton2");

		LandingController lc = Landing;
		Assert.Equal("de", TranslationManager.Instance.DefaultLanguage.code);
		Assert.True(lc.Languages.LanguageButtons[1].Condition);
		Assert.False(lc.Languages.LanguageButtons[0].Condition);
		Assert.Equal("Spielen", Text(lc.PlayButton));
		Assert.Equal("Deutsch", Text(lc.Settings.LanguageButton));
		Assert.Equal("An", Text(lc.Settings.MusicButton));
		Assert.Equal("Klassisch", lc.Themes.ThemeItems[0].Header.text);
		Assert.Equal("Weltraum", lc.Themes.ThemeItems[1].Header.text);

		// The choice is kept in playerData.currentLanguage and applied again on the next start.
		Restart();
		Boot();
		Assert.Equal("de", Data.getInstance().playerData.currentLanguage.code);
		Assert.Equal("de", TranslationManager.Instance.DefaultLanguage.code);
		Assert.Equal("Deutsch", Text(Landing.Settings.LanguageButton));
		Assert.True(Landing.Languages.LanguageButtons[1].Condition);
	}

	[Fact]
	public void ThemesShowNamePriceOrOfflineAndTheSelectedMark()
	{
		// The store's price for the theme, set among the tests (the stand-in lists none).
		AndroidInAppPurchaseManager.Instance.Inventory.Products.Add(new GoogleProductTemplate { SKU = "theme_space", LocalizedPrice = "0,99 €" });
		// Offline at boot, the space theme item shows Offline as its price and cannot be selected
		// until it is bought.
		Application.internetReachability = NetworkReachability.NotReachable;
		Boot();
		ThemeItemRenderer[] items = Landing.Themes.ThemeItems;
		Assert.Equal("Classic", items[0].Header.text);
		Assert.True(items[0].SelectedIcon.gameObject.activeSelf);
		Assert.False(items[0].BuyButton.gameObject.activeSelf);
		Assert.Equal("Space", items[1].Header.text);
		Assert.False(items[1].SelectedIcon.gameObject.activeSelf);
		Assert.False(items[1].SelectionButton.enabled);
		Assert.True(items[1].BuyButton.gameObject.activeSelf);
		Assert.Equal("Offline", items[1].Price.text);

		// Back online, the menu starts the store and the items show its price.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Half a second after the network returns the store is initialized, and the item shows the
		// inventory's price.
		Frames(0.5f);
		Assert.True(IAPManager.Instance.IsInitialized);
		Assert.Equal("0,99 €", items[1].Price.text);
	}

	[Fact]
	public void RestoredPurchasesMarkTheThemeBoughtAndHideAdsAndAreSaved()
	{
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "theme_space" });
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "no_ads" });
		// Purchases in the inventory at boot are restored: the theme becomes bought and
		// selectable, ads are turned off and the No Ads button hides.
		Boot();
		Data data = Data.getInstance();
		Assert.True(data.GetPlayerThemeById(2).purchased);
		Assert.False(Landing.Themes.ThemeItems[1].BuyButton.gameObject.activeSelf);
		Assert.True(Landing.Themes.ThemeItems[1].SelectionButton.enabled);
		Assert.False(data.playerData.showAds);
		Assert.False(Landing.NoAdsButton.gameObject.activeSelf);

		// Both restored states come back from the saved data on the next start.
		Restart();
		Boot();
		Assert.True(Data.getInstance().GetPlayerThemeById(2).purchased);
		Assert.False(Data.getInstance().playerData.showAds);
		Assert.False(Landing.NoAdsButton.gameObject.activeSelf);
	}

	[Fact]
	public void ChoosingABoughtThemeSelectsItPreloadsItsArtAndSaves()
	{
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "theme_space" });
		Boot();
		// A spare slot that no player theme fills.
		GameObject spare = new GameObject("Spare");
		spare.SetActive(false);
		// The item array gets a third, inactive slot with no matching player theme, so the
		// selection runs with more slots than themes.
		Array.Resize(ref Landing.Themes.ThemeItems, 3);
		Landing.Themes.ThemeItems[2] = spare.AddComponent<ThemeItemRenderer>();
		Click("ThemeButton");
		// ThemeItem2 is the second item, the space theme with id 2; selecting it moves the mark,
		// enables the first item's button again and loads the sprites of its characters.
		Click("ThemeItem2/SelectionButton");

		Data data = Data.getInstance();
		ThemeItemRenderer[] items = Landing.Themes.ThemeItems;
		Assert.Equal(2, data.GetSelectedTheme().id);
		Assert.True(items[1].SelectedIcon.gameObject.activeSelf);
		Assert.False(items[0].SelectedIcon.gameObject.activeSelf);
		Assert.True(items[0].SelectionButton.enabled);
		Assert.NotNull(data.GetSmightiesByThemeId(2)[0].character[0].sprite);

		Restart();
		Boot();
		// The selection survives a fresh start.
		Assert.Equal(2, Data.getInstance().GetSelectedTheme().id);
	}

	[Fact]
	public void BuyingAThemeIsRefusedAndTheScreenIsUsableAgain()
	{
		Boot();
		Click("ThemeButton");
		Find("ThemeItem2/BuyButton").onClick.Invoke();
		// The buy blocks the menu; with no purchase reported the blocker goes away within half a
		// second and the theme stays unbought.
		Assert.True(UIBlocker.Instance.gameObject.activeSelf);
		Frames(0.5f);
		Assert.False(UIBlocker.Instance.gameObject.activeSelf);
		Assert.False(Data.getInstance().GetPlayerThemeById(2).purchased);
		Assert.True(Landing.Themes.ThemeItems[1].BuyButton.gameObject.activeSelf);
	}

	[Fact]
	public void APaidThemeIsBoughtAndSavedAndLeavesTheAdsAlone()
	{
		Boot();
		Click("ThemeButton");
		Find("ThemeItem2/BuyButton").onClick.Invoke();
		// A reported purchase lifts the blocker at once, marks only the theme as bought and leaves
		// the ads and the No Ads button as they were.
		Paid("theme_space");
		Assert.False(UIBlocker.Instance.gameObject.activeSelf);
		Assert.True(Data.getInstance().GetPlayerThemeById(2).purchased);
		Assert.False(Landing.Themes.ThemeItems[1].BuyButton.gameObject.activeSelf);
		Assert.True(Data.getInstance().playerData.showAds);
		Assert.True(Landing.NoAdsButton.gameObject.activeSelf);

		Restart();
		Boot();
		Assert.True(Data.getInstance().GetPlayerThemeById(2).purchased);
	}

	[Fact]
	public void NoAdsIsRefusedAndTheMenuIsUsableAgain()
	{
		Boot();
		// The No Ads buy is refused the same way: the blocker hides and ads stay on.
		Find("NoAdsButton").onClick.Invoke();
		Assert.True(UIBlocker.Instance.gameObject.activeSelf);
		Frames(0.5f);
		Assert.False(UIBlocker.Instance.gameObject.activeSelf);
		Assert.True(Data.getInstance().playerData.showAds);
		Assert.True(Landing.NoAdsButton.gameObject.activeSelf);
	}

	[Fact]
	public void PaidNoAdsHidesTheButtonTurnsAdsOffAndSaves()
	{
		Boot();
		Find("NoAdsButton").onClick.Invoke();
		// A paid no ads purchase turns ads off and hides the button without buying the theme, and
		// this is saved.
		Paid("no_ads");
		Assert.False(UIBlocker.Instance.gameObject.activeSelf);
		Assert.False(Data.getInstance().playerData.showAds);
		Assert.False(Landing.NoAdsButton.gameObject.activeSelf);
		Assert.False(Data.getInstance().GetPlayerThemeById(2).purchased);

		Restart();
		Boot();
		Assert.False(Data.getInstance().playerData.showAds);
		Assert.False(Landing.NoAdsButton.gameObject.activeSelf);
	}
}
