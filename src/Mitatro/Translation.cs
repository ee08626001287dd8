/*
 * Holds one translated string for a language code and key, and converts it to and from a
 * translation element with languageCode and key attributes and the text in a content child
 * element.
 */
using System;
using System.Xml;

namespace Mitatro {
	
	[Serializable]
	public class Translation {

		public string languageCode;
		public string key;
		public string content;

		public Translation()
		{
			
		}

		/// <summary>
		/// Missing attributes leave their fields null. The text comes from the first child element
		/// named content, and any markup inside it is flattened by InnerText.
		/// </summary>
		public static Translation serialize(XmlNode xml){
			
			Translation translation = new Translation ();

			if (xml.Attributes ["languageCode"] != null) {
				translation.languageCode = xml.Attributes ["languageCode"].Value;
			}

			if (xml.Attributes ["key"] != null) {
				translation.key = xml.Attributes ["key"].Value;
			}

			if (xml["content"] != null) {
				translation.content = xml ["content"].InnerText;
			}

			return translation;
		}

		/// <summary>
		/// The node is owned by a new XmlDocument, so appending it elsewhere needs ImportNode. The
		/// text is set through InnerText, so characters such as &lt; and &amp; are escaped when
		/// written out.
		/// </summary>
		public static XmlNode deserialize(Translation translation){

			XmlDocument doc = new XmlDocument();

			XmlNode translationNode = doc.CreateElement ("translation");

			XmlAttribute languageCodeAttribute = doc.CreateAttribute ("languageCode");
			languageCodeAttribute.Value = translation.languageCode;

			translationNode.Attributes.Append (languageCodeAttribute);

			XmlAttribute keyAttribute = doc.CreateAttribute ("key");
			keyAttribute.Value = translation.key;

			translationNode.Attributes.Append (keyAttribute);

			XmlNode contentNode = doc.CreateElement ("content");
			contentNode.InnerText = translation.content;

			translationNode.AppendChild (contentNode);

			return translationNode;
		}
	}
}
