/*
 * Shows one toggle per available language and lets the player pick the active one. Start pairs the
 * button array with the game's language list by index. It labels each button with its language's
 * description and hides buttons that have no language. A click resolves the language back from the
 * clicked button's label, makes it the translation default, re-marks the toggles and saves player
 * data. OnDestroy removes the click handlers that Start added.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mitatro;

public class LanguagesScreen : MonoBehaviour 
{
    public TransitionManager transitionManager;

    public ToggleSpriteButton[] LanguageButtons;
    public Button BackButton;

    Data data;	

	void Awake () 
	{
        data = Data.getInstance();
        transitionManager = GetComponent<TransitionManager>();
	}
	
	void Start()
    {
        try
        {
            // Button i shows language i, so with 3 languages and 5 buttons, buttons 3 and 4 are
            // hidden.
            for(int i = 0; i < LanguageButtons.Length; i++)
            {
                if(data.gameData.languages.Length > i)
                {
                    if(data.gameData.languages[i].code == data.playerData.currentLanguage.code)
                    {
                        // Marks the saved language as on when the screen opens.
                        LanguageButtons[i].Condition = true;
                    }
                    LanguageButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = data.gameData.languages[i].description;
                    LanguageButtons[i].ON_CLICK += OnChangeLanguage;
                }
                else
                {
                    LanguageButtons[i].gameObject.SetActive(false);
                }
            }
        }
        catch(System.Exception ex)
        {
            // An exception here ends the loop, so buttons after the failing one are left without a
            // label or handler.
            Debug.Log(ex);
        }
    }

    void OnChangeLanguage(ToggleSpriteButton dispatcher)
    {
        // The lookup uses the label text written in Start, so labels must keep matching language
        // descriptions.
        data.playerData.currentLanguage = TranslationManager.Instance.GetLanguageByDescription(dispatcher.GetComponentInChildren<TextMeshProUGUI>().text);
        TranslationManager.Instance.DefaultLanguage = data.playerData.currentLanguage;
        for(int i = 0; i < LanguageButtons.Length; i++)
        {
            // Clears every toggle, then turns on only buttons whose label equals the new default's
            // description.
            LanguageButtons[i].Condition = false;
            if (LanguageButtons[i].GetComponentInChildren<TextMeshProUGUI>().text == TranslationManager.Instance.DefaultLanguage.description)
            {
                LanguageButtons[i].Condition = true;
            }
        }
        data.SavePlayerData();
    }

    void OnDestroy()
    {
        for(int i = 0; i < LanguageButtons.Length; i++)
        {
            LanguageButtons[i].ON_CLICK -= OnChangeLanguage;
        }
    }
}
