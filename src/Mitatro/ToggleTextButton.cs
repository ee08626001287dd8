/*
 * Drives a two-state button: each click flips a boolean, redraws the label and font material for
 * the new state, then notifies listeners through ON_CLICK. Every visual update goes through the
 * Condition setter, which Start, the click handler and language changes all call, so the label
 * follows both the current state and the current language. The click and language subscriptions
 * made in Awake are removed again in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Mitatro
{
    public class ToggleTextButton : MonoBehaviour
    {

        public Button button;
        public Text textField;
        public TextMeshProUGUI textMesh;
        public string TMMaterialOn;
        /// <summary>
        /// Cached after the first Resources.Load of TMMaterialOn; a null load result is retried on
        /// the next switch to the on state.
        /// </summary>
        private Material MaterialOn;
        public string TMMaterialOff;
        private Material MaterialOff;
        public bool UseTranslationManager;
        public string OnText;
        public string OffText;
        private bool condition = true;



        public delegate void DispatchEvent(ToggleTextButton dispatcher);
        public event DispatchEvent ON_CLICK;
        public bool Condition
        {
            get
            {
                return condition;
            }
            set
            {
                condition = value;
                if (textField != null)
                {
                    textField.text = condition ? OnText : OffText;
                }
                if (textMesh != null)
                {
                    // Text and material updates sit in separate try blocks, so a failed
                    // translation lookup is logged and the material still switches.
                    try
                    {
                        if (UseTranslationManager)
                        {
                            textMesh.text = condition ? TranslationManager.Instance.GetTranslationContent(OnText) : TranslationManager.Instance.GetTranslationContent(OffText);
                        }
                        else
                        {
                            textMesh.text = condition ? OnText : OffText;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                    try
                    {
                        if (condition)
                        {
							// A null or empty path leaves the current font material in place.
							if(TMMaterialOn != null && TMMaterialOn != string.Empty)
							{
								if(MaterialOn == null)
								{
									MaterialOn = Resources.Load<Material>(TMMaterialOn);
								}
								textMesh.fontMaterial = MaterialOn;
							}
                        }
                        else
                        {
							if(TMMaterialOff != null && TMMaterialOff != string.Empty)
							{
								if(MaterialOff == null)
								{
									MaterialOff = Resources.Load<Material>(TMMaterialOff);
								}
								textMesh.fontMaterial = MaterialOff;
							}
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }

                }
            }
        }
        void Awake()
        {
            this.button.onClick.AddListener(onClick);
            TranslationManager.OnDefaultLanguageChanged += OnLanguageChanged;
        }
        void Start()
        {
            // Reapplies the initial state so the label and material match condition before the
            // first click.
            this.Condition = this.condition;
        }
        void onClick()
        {
            // The state flips before ON_CLICK fires, so handlers read the new Condition value.
            this.Condition = !this.condition;
            if (ON_CLICK != null)
            {
                ON_CLICK(this);
            }
        }
        void OnLanguageChanged(Language language)
        {
            // Assigning the same value reruns the setter, which fetches the translations again in
            // the new language.
            Condition = condition;
        }
        void OnDestroy()
        {
            this.button.onClick.RemoveListener(onClick);
            TranslationManager.OnDefaultLanguageChanged -= OnLanguageChanged;
        }
    }
}
