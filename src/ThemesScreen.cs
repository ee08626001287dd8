/*
 * Drives the theme shop screen: it binds each player theme to a renderer, starts purchases through
 * IAPManager and applies purchase, failure, cancel and restore results back to player data and
 * renderers. The static IAPManager events are subscribed in Awake and removed in OnDestroy. Buying
 * blocks the UI, and the result handlers unblock it only for products of type 1. Each handler logs
 * exceptions instead of rethrowing them.
 */
using Mitatro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ThemesScreen : MonoBehaviour {

	/// <summary>
	/// Awake binds renderer i to player theme i, so this array needs at least as many entries as
	/// there are player themes; unbound renderers keep a null Theme, which the handlers check for.
	/// </summary>
	public ThemeItemRenderer[] ThemeItems;
	public Button BackButton;
	public TransitionManager transitionManager;

	private Data data;

	void Awake() {
		try {
			data = Data.getInstance();

			// These events are static, so they outlive this screen; OnDestroy must remove the same
			// handlers or a destroyed screen would still get callbacks.
			IAPManager.OnPurchased += OnThemePurchased;
			IAPManager.OnFailed += OnThemePurchaseFaild;
			IAPManager.OnCanceled += OnThemePurchaseFaild;
			IAPManager.OnRestoreProduct += OnRestorePurchase;


			for (int i = 0; i < data.playerData.themes.Count; i++) {
				ThemeItems[i].Theme = data.playerData.themes[i];
				ThemeItems[i].ON_BUY += OnBuyTheme;
				ThemeItems[i].ON_SELECTED += OnSelectTheme;
			}
		} catch(Exception e) {
			Debug.LogError(e);
		}
	}



	private void OnBuyTheme(ThemeItemRenderer renderer) {
        GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("THEMES").SetEventAction("Buy Theme Button"));

        Analytics.CustomEvent("Buy Theme Button", new Dictionary<string, object> {
                    	 {"Category", "THEMES"}
                 	});

        // The UI stays blocked until a purchase, failure, cancel or restore callback for a type 1
        // product unblocks it.
        UIBlocker.Instance.BlockUI (true);
        IAPManager.Instance.BuyProduct (data.GetThemeById (renderer.Theme.id).productId);
	}

	private void OnThemePurchased(object result) {
        try {
            string sku = string.Empty;
            // If the result is not a BillingResult, the as cast gives null, the next line throws,
            // and the catch only logs the error.
            BillingResult billingResult = result as BillingResult;
            sku = billingResult.Purchase.SKU;

            Product product = data.GetProductById(sku);

            //to theme
            if (product.type == 1) {
                // Type 1 products are themes; for any other type this handler does nothing and
                // leaves the UI blocked state unchanged.
                UIBlocker.Instance.BlockUI(false);

                // The SKU maps to a Theme, and that theme's id maps to the PlayerTheme; the
                // purchased flag is saved before the renderers are refreshed.
                Theme theme = data.GetThemeByProductId(sku);
                PlayerTheme playerTheme = data.GetPlayerThemeById(theme.id);
                playerTheme.purchased = true;

                data.Save();

                for (int i = 0; i < ThemeItems.Length; i++) {

                    // Only renderers whose theme id matches get the updated PlayerTheme assigned.
                    if (ThemeItems[i].Theme != null && ThemeItems[i].Theme.id == playerTheme.id) {
                        ThemeItems[i].Theme = playerTheme;
                    }
                }
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("THEMES").SetEventAction("Theme Purchased").SetEventLabel(theme.name));
                Analytics.CustomEvent("Theme Purchased", new Dictionary<string, object> {
                    	 {"Category", "THEMES"},
                         {"Theme Name", theme.name}
                 });

            }
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }

	/// <summary>
	/// Shared by OnFailed and OnCanceled; it only unblocks the UI and logs, leaving player data
	/// unchanged.
	/// </summary>
	private void OnThemePurchaseFaild(object result) {
        try{
		    string sku = string.Empty;
		
		    BillingResult billingResult = result as BillingResult;
		    sku = billingResult.Purchase.SKU;

		    Product product = data.GetProductById(sku);

		    //to theme
		    if (product.type == 1) {

			    UIBlocker.Instance.BlockUI(false);
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("THEMES").SetEventAction("Theme Purchase Faild"));

                Analytics.CustomEvent("Theme Purchase Faild", new Dictionary<string, object> {
                        {"Category", "THEMES"}
                });
            }
        } catch (Exception e) {
            Debug.LogError(e);
        }

    }

    private void OnRestorePurchase(object result) {
        try {
            string sku = string.Empty;

            // Restore callbacks carry a GooglePurchaseTemplate rather than a BillingResult, so the
            // SKU is read from it directly.
            GooglePurchaseTemplate billingResult = result as GooglePurchaseTemplate;
            sku = billingResult.SKU;

            Product product = data.GetProductById(sku);

            //to theme
            if (product.type == 1) {
                // This looks the theme up by product.id, where the purchase path passes the SKU.
                Theme theme = data.GetThemeByProductId(product.id);
                PlayerTheme playerTheme = data.GetPlayerThemeById(theme.id);
                playerTheme.purchased = true;

                for (int i = 0; i < ThemeItems.Length; i++) {

                    if (ThemeItems[i].Theme != null && ThemeItems[i].Theme.id == playerTheme.id) {
                        ThemeItems[i].Theme = playerTheme;
                    }
                }
                // Saves through SavePlayerData and SaveGameInfo instead of the single Save call
                // the purchase path uses.
                data.SavePlayerData();
                data.SaveGameInfo();
                UIBlocker.Instance.BlockUI(false);
                GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("THEMES").SetEventAction("Theme Purchas Restored"));

                Analytics.CustomEvent("Theme Purchas Restored", new Dictionary<string, object> {
                        {"Category", "THEMES"}
                });
            }
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }

	private void OnSelectTheme(ThemeItemRenderer renderer) {
		try{
			// The chosen theme is marked and redrawn first; then every other renderer still marked
			// is cleared and redrawn, so only this one stays selected among ThemeItems.
			renderer.Theme.selsected = true;
			renderer.Draw ();
			
			for (int i = 0; i < ThemeItems.Length; i++) {
				if(ThemeItems[i] != renderer && ThemeItems[i].Theme != null) {
					if (ThemeItems[i].Theme.selsected) {
						ThemeItems[i].Theme.selsected = false;
						ThemeItems[i].Draw ();
					}
				}
			}

            // GetSelectedTheme is read after the flags above have changed, so the preloaded
            // Smighties follow the new selection.
            AssetsPreloader.Instance.preloadTheme(data.GetThemeById(renderer.Theme.id));
            AssetsPreloader.Instance.preloadSmighties(data.GetSmightiesByThemeId(data.GetSelectedTheme().id).ToArray());

            data.SavePlayerData ();
		}catch(Exception e) {
			Debug.LogError(e);
		}

	}

    /// <summary>
    /// Removes exactly the four handlers that Awake added.
    /// </summary>
    private void OnDestroy() {
        IAPManager.OnPurchased -= OnThemePurchased;
        IAPManager.OnFailed -= OnThemePurchaseFaild;
        IAPManager.OnCanceled -= OnThemePurchaseFaild;
        IAPManager.OnRestoreProduct -= OnRestorePurchase;        
    }

}
