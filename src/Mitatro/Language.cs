/*
 * Holds one language entry and converts it to and from a language element that stores code, name
 * and description as attributes.
 */
using System;
using System.Xml;

namespace Mitatro {

	[System.Serializable]
	public class Language {

		public string code;
		public string name;
		public string description;

		public Language()
		{
			
		}

		/// <summary>
		/// Reads each attribute only if it is present, so a missing one leaves its field null.
		/// Other attributes and child nodes are ignored.
		/// </summary>
		public static Language serialize(XmlNode xml){

			Language language = new Language ();

			if (xml.Attributes ["code"] != null) {
				language.code = xml.Attributes ["code"].Value;
			}

			if (xml.Attributes ["name"] != null) {
				language.name = xml.Attributes ["name"].Value;
			}

			if (xml.Attributes ["description"] != null) {
				language.description = xml.Attributes ["description"].Value;
			}

			return language;
		}

		/// <summary>
		/// The element is created in a fresh XmlDocument and belongs to it, so adding it to another
		/// document needs ImportNode first. The three attributes are always written, in the order
		/// code, name, description.
		/// </summary>
		public static XmlNode deserialize(Language language){

			XmlDocument doc = new XmlDocument();

			XmlNode languageNode = doc.CreateElement ("language");

			XmlAttribute languageCodeAttribute = doc.CreateAttribute ("code");
			languageCodeAttribute.Value = language.code;

			languageNode.Attributes.Append (languageCodeAttribute);

			XmlAttribute nameAttribute = doc.CreateAttribute ("name");
			nameAttribute.Value = language.name;

			languageNode.Attributes.Append (nameAttribute);

			XmlAttribute descriptionAttribute = doc.CreateAttribute ("description");
			descriptionAttribute.Value = language.description;

			languageNode.Attributes.Append (descriptionAttribute);

			return languageNode;
		}
	}
}
