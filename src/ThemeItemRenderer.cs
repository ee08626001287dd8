using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Mitatro;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Renders one entry in a theme list: thumbnail, translated name, background, and either a selected
/// marker, a selectable state or a buy button with a price. The player's theme record supplies the
/// purchase and selection flags. The game's theme data, looked up by that record's id, supplies the
/// art, the name key and the product id. Draw rebuilds the whole entry and runs again on language
/// changes and store initialization. Clicks are forwarded to listeners through ON_BUY and
/// ON_SELECTED, with this renderer as the argument.
/// </summary>
public class ThemeItemRenderer : MonoBehaviour
{
    public TextMeshProUGUI Header;
    public NativeImage Background;
    public NativeImage Thumbnail;
    public Button SelectionButton;
    public Button BuyButton;
    public TextMeshProUGUI Price;
    public Image SelectedIcon;
    public Text SelectedText;

    public delegate void EventDispather(ThemeItemRenderer renderer);
    public event EventDispather ON_BUY;
    public event EventDispather ON_SELECTED; 

    private PlayerTheme theme;
    private Data data;

    /// <summary>
    /// Set in Awake. Until then the Theme setter only stores the value, because data is still unset
    /// and Draw would fail.
    /// </summary>
    bool created = false;

    private string unselectedBackground = "PopUp.png";
    private string selectedBackground = "SelectedTheme.png";
    private string unavailableBackground = "PopUpGrey.png";

   

    public PlayerTheme Theme
    {
        get { return theme; }
        set
        {
            theme = value;
            if (created)
            {
                Draw();
            }
        }
    }

    void Awake()
    {
        data = Data.getInstance();
        created = true;
        // Draws a theme assigned before Awake now that data is available.
        if(theme != null)
        {
            Draw();
        }
        AddEventListeners();        
    }

    #region eventlisteners
    void AddEventListeners()
    {
        BuyButton.onClick.AddListener(OnBuy);
        SelectionButton.onClick.AddListener(OnSelect);
        TranslationManager.OnDefaultLanguageChanged += OnLanguageChanged;
        // Redraws once the store finishes initializing, so the offline price text is replaced by
        // the product price.
        IAPManager.OnInitialize += Draw;
    }

    void RemoveEventListeners()
    {
        BuyButton.onClick.RemoveAllListeners();
        SelectionButton.onClick.RemoveAllListeners();
        TranslationManager.OnDefaultLanguageChanged -= OnLanguageChanged;
        IAPManager.OnInitialize -= Draw;
    }
    #endregion

    public void Draw()
    {
        try
        {
            Theme dataTheme = data.GetThemeById(theme.id);

            Thumbnail.LoadAsset("Themes/" + dataTheme.thumb);
            Header.text = TranslationManager.Instance.GetTranslationContent(dataTheme.name);

            // There are three states. Owned and selected shows the marker and disables selection.
            // Owned but not selected allows selection. Not owned hides the marker, disables
            // selection and shows the buy button.
            if (theme.purchased)
            {
                if (theme.selsected)
                {
                    SelectedIcon.gameObject.SetActive(true);
                    SelectedText.gameObject.SetActive(true);
                    // Disabling the Button component stops clicks on the theme that is already
                    // selected while it stays visible.
                    SelectionButton.enabled = false;
                    Background.LoadAsset(selectedBackground);
                }
                else
                {

                    Background.LoadAsset(unselectedBackground);
                    SelectedIcon.gameObject.SetActive(false);
                    SelectedText.gameObject.SetActive(false);
                    SelectionButton.enabled = true;
                }
                BuyButton.gameObject.SetActive(false);
            }
            else
            {
                SelectedIcon.gameObject.SetActive(false);
                SelectedText.gameObject.SetActive(false);
                SelectionButton.enabled = false;

                // Without an initialized store no price can be read. The button turns grey, the
                // price shows the translated offline text and the background uses the unavailable
                // art.
                if (IAPManager.Instance.IsInitialized)
                {
                    Price.text = IAPManager.Instance.GetProductPrice(dataTheme.productId);
                    Image img = BuyButton.GetComponent<Image>();
                    img.sprite = Resources.Load<Sprite>("BTN_Green");
                    Background.LoadAsset(unselectedBackground);
                }
                else
                {
                    Price.text = TranslationManager.Instance.GetTranslationContent("_offline");
                    Image img = BuyButton.GetComponent<Image>();
                    img.sprite = Resources.Load<Sprite>("BTN_Grey");
                    Background.LoadAsset(unavailableBackground);
                }


                BuyButton.gameObject.SetActive(true);
            }

        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            // A failure is logged locally, sent as an analytics exception and also raised as a
            // custom Error event carrying a category and the message.
            GoogleAnalyticsSingletone.Instance.LogException(new ExceptionHitBuilder().SetExceptionDescription(e.Message));
            string eventNameError = "Error";
            var paramsError = new Dictionary<string, object>();
            paramsError.Add("Category", "ENTRY");
            paramsError.Add("Message", e.Message);
            Analytics.CustomEvent(eventNameError, paramsError);
        }
    }

    void OnLanguageChanged(Language language)
    {
        Draw();
    }

    void OnBuy()
    {
        // The null check avoids invoking an event with no subscribers, which would throw.
        if(ON_BUY != null)
        {
            ON_BUY(this);
        }
    }

    void OnSelect()
    {
        if(ON_SELECTED != null)
        {
            ON_SELECTED(this);
        }
    }


    void OnDestroy()
    {
        RemoveEventListeners();
    }
}
