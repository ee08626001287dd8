/*
 * Holds the game's languages and translated strings in a lazily created singleton. Languages are
 * keyed by code, and translations are keyed by the translation key joined with the language code.
 * The single-argument lookups use the current default language. Setting the default raises a
 * static change event. Export methods write one language's translations to an XML file or a "$
 * "-separated text file, or write every distinct character they use. Errors are logged rather than
 * thrown: lookups return null, or the key itself for content.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mitatro
{
	public class TranslationManager
	{
		public delegate void DefaultLanguageChanged(Language language);
		public static event DefaultLanguageChanged OnDefaultLanguageChanged;

		private static TranslationManager instance;
		private Language defaultLanguage;
		private Dictionary<string, Language> languages = new Dictionary<string, Language>();
		private Dictionary<string, Translation> translations = new Dictionary<string, Translation>();

		/// <summary>
		/// The constructor is public but throws once an instance exists, so use Instance, which
		/// creates the object on first access.
		/// </summary>
		public TranslationManager ()
		{
			if (TranslationManager.instance != null) {
				throw new ApplicationException("TranslationManager is Singleton class and there can be only one instance! Use getInstance method instead of constructor!");
			}
			TranslationManager.instance = this;
		}

		public static TranslationManager Instance {
			get {
				if (TranslationManager.instance == null) {
					TranslationManager.instance = new TranslationManager();
				}
				return TranslationManager.instance;
			}
		}

		public Language DefaultLanguage {
			get {
				return defaultLanguage;
			}
			// The event is raised on every assignment, including null or the same language.
			set {
				defaultLanguage = value;
				if(defaultLanguage != null){
					Debug.Log("DEFAULT LANGUAGE - " + defaultLanguage.code);
				}
				if (TranslationManager.OnDefaultLanguageChanged != null) {
					TranslationManager.OnDefaultLanguageChanged (defaultLanguage);
				}
			}
		}

		public void AddLanguages(Language[] languages_array){
			foreach (Language language in languages_array) {
				try {
					this.AddLanguage(language);
				} catch (Exception e) {
					Debug.LogError (e);
				}
			}
		}

		public void AddLanguage(Language language){
			try {
				// A duplicate code makes Dictionary.Add throw, which is logged, so the first
				// language with that code is kept.
				this.languages.Add (language.code, language);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		public void AddTranslations(Translation[] translations){
			for(int i = 0; i < translations.Length; i++){
				try {
					this.AddTranslation (translations[i]);
				} catch (Exception e) {
					Debug.LogError (e);
				}
			}
		}

		public void AddTranslation(Translation translation){
			try {
				// The key is plain concatenation: key "title" with code "en" is stored as
				// "titleen". A duplicate pair keeps the first entry.
				this.translations.Add (translation.key + translation.languageCode, translation);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		public Language GetLanguage(string code){
			try {
				return this.languages [code];
			} catch (Exception e) {
				Debug.LogError (e);
				return null;
			}
		}

		/// <summary>
		/// Linear scan that returns the first language whose name matches exactly.
		/// </summary>
		public Language GetLanguageByName(string languageName){
			try {
				foreach (KeyValuePair<string, Language> entry in this.languages) {
					if (entry.Value.name == languageName) {
						return entry.Value;
					}
				}
			} catch (Exception e) {
				Debug.LogError (e);
				return null;
			}
			return null;
		}

		public Language GetLanguageByDescription(string languageDescription){
			try {
				foreach (KeyValuePair<string, Language> entry in this.languages) {
					if (entry.Value.description == languageDescription) {
						return entry.Value;
					}
				}
			} catch (Exception e) {
				Debug.LogError (e);
				return null;
			}
			return null;
		}

		public Translation GetTranslation(string key){
			try {
				
				// If no default language is set, the null dereference is caught here and null is
				// returned.
				return this.translations [key + this.defaultLanguage.code];
			} catch (Exception e) {
				Debug.Log ("KEY - " + key );
				Debug.LogError (e);
				return null;
			}
		}

		public Translation GetTranslation(string key, string languageCode){
			try {
				return this.translations [key + languageCode];
			} catch (Exception e) {
				Debug.Log ("KEY - " + key );
				Debug.Log ("LANGUAGE CODE - " + languageCode);
				Debug.LogError (e);
				return null;
			}
		}

		public string GetTranslationContent(string key){
			try {
				// "#n#" marks a line break. A missing entry or empty content returns the key
				// itself, so the UI shows the key instead of a blank.
				string result = this.translations [key + this.defaultLanguage.code].content.Replace("#n#", "\n");
				if(result == String.Empty){
					return key;
				}
				return result;
			} catch (Exception e) {
				Debug.Log ("KEY - " + key );
				Debug.LogError (e);
				return key;
			}
		}

		public string GetTranslationContent(string key, string languageCode){
			try {
				// Unlike the single-argument overload, empty content is returned as an empty
				// string; only a missing entry falls back to the key.
				return this.translations [key + languageCode].content.Replace("#n#", "\n");
			} catch (Exception e) {
				Debug.LogError (e);
				return key;
			}
		}

		public void ExportTranslationsToXml(Language language, string path){
            Debug.Log("EXPORT TRANSLATIONS");
			try {
				XmlDocument xml_document = new XmlDocument ();
				XmlNode root_element = xml_document.CreateElement ("translations");
				// Only the given language's entries are written, as key and value attributes under
				// a "translations" root.
				foreach(KeyValuePair<string, Translation> entry in this.translations){	
					Translation translation = entry.Value;
					if(translation.languageCode == language.code){
						XmlNode translation_element = xml_document.CreateElement("translation");
						XmlAttribute key_attribute = xml_document.CreateAttribute("key");
					    key_attribute.Value = translation.key;
						XmlAttribute value_attribute = xml_document.CreateAttribute("value");
						value_attribute.Value = translation.content;

						translation_element.Attributes.Append(key_attribute);
						translation_element.Attributes.Append(value_attribute);
						
						root_element.AppendChild(translation_element);
					}
				}

				xml_document.AppendChild(root_element);
				xml_document.Save(path);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		public void ExportTranslationsToCSV(Language language, string path){
            Debug.Log("EXPORT TRANSLATIONS");
			try {
				string content = string.Empty;
				foreach(KeyValuePair<string, Translation> entry in this.translations){	
					Translation translation = entry.Value;
					if(translation.languageCode == language.code){
						// Each line is "key$ content". Newlines inside content are not marked, so
						// multi-line content spreads over several lines.
						content += translation.key + "$ " + translation.content + "\n";
					}
				}
				
				File.WriteAllText (path, content);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		public void ExportUniqueCharacters(Language language, string path){
            Debug.Log("EXPORT TRANSLATIONS");
			try {
				string content = string.Empty;
				Hashtable hashtable = new Hashtable();
				foreach(KeyValuePair<string, Translation> entry in this.translations){	
					Translation translation = entry.Value;
					if(translation.languageCode == language.code){
						string source = translation.content;

						// Characters are kept in first-seen order across all of the language's
						// contents. For example, "aba" then "bc" gives "abc".
						for(int i = 0; i < source.Length; i++){
							char key = source[i];
							if(!hashtable.ContainsKey(key)){
								hashtable.Add(key, key);
								content += key;
							}
						}
					}
				}

				// The language description's characters are added too, so its own name can be
				// shown with the same character set.
				string descriptionSource = language.description; 
				foreach(var key in descriptionSource){
					if(!hashtable.ContainsKey(key)){
						hashtable.Add(key, key);
						content += key;
					}
				}

				File.WriteAllText (path, content);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}
	}
}
