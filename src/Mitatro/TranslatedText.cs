/*
 * Fills the Text or TextMeshProUGUI on the same object with the string found under TranslationKey.
 * It refreshes at Start, whenever the object is enabled again and whenever the default language
 * changes. The language subscription made in Awake is dropped in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Mitatro
{
    public class TranslatedText : MonoBehaviour
    {

        public string TranslationKey;

        void Awake()
        {
            TranslationManager.OnDefaultLanguageChanged += OnLanguageChange;
        }

        void Start()
        {
            UpdateTranslation();
        }
        void OnEnable()
        {
            UpdateTranslation();
        }
        void OnDestroy()
        {
            TranslationManager.OnDefaultLanguageChanged -= OnLanguageChange;
        }
        void OnLanguageChange(Language language)
        {
            UpdateTranslation();
        }
        public void UpdateTranslation()
        {
            try
            {
                Text text = GetComponent<Text>();
                if (text != null)
                {
                    text.text = TranslationManager.Instance.GetTranslationContent(TranslationKey);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            // Each label type has its own try block, so a failure on one still lets the other
            // update. An object with neither component is left untouched.
            try
            {
                TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
                if (text != null)
                {
                    text.text = TranslationManager.Instance.GetTranslationContent(TranslationKey);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
