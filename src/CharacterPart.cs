/*
 * Holds one positioned, typed image piece of a character and maps it to and from a character_part
 * element. serialize builds an object from the x, y, url and type attributes, and deserialize
 * writes those four fields back out. The texture and sprite fields are kept out of both the XML
 * and Unity serialization, so they stay null after loading until other code fills them.
 */
using Mitatro;

using System;
using System.Xml;

using UnityEngine;

[System.Serializable]
public class CharacterPart
{
    public float x;
    public float y;
    public string url;
    public ECharacterParts type;

    [NonSerialized]
    public Texture2D texture2D;

    [NonSerialized]
    public Sprite sprite;

    public CharacterPart()
    {
    }

    public static CharacterPart serialize(XmlNode xml)
    {
        CharacterPart part = new CharacterPart();

        if (xml.Attributes["x"] != null)
        {
            // The text is parsed as decimal and then narrowed to float; an absent attribute leaves
            // the default 0.
            part.x = (float)Convert.ToDecimal(xml.Attributes["x"].Value);
        }

        if (xml.Attributes["y"] != null)
        {
            part.y = (float)Convert.ToDecimal(xml.Attributes["y"].Value);
        }

        if (xml.Attributes["url"] != null)
        {
            part.url = xml.Attributes["url"].Value;
        }

        if (xml.Attributes["type"] != null)
        {
            // The enum is stored as its integer value, and Convert.ToInt16 throws on text outside
            // the short range.
            part.type = (ECharacterParts)Convert.ToInt16(xml.Attributes["type"].Value);
        }

        return part;
    }

    public static XmlNode deserialize(CharacterPart part)
    {
        // The element belongs to this throwaway document, so callers must pass it through
        // ImportNode before appending it to their own tree, as GameData does for its children.
        XmlDocument doc = new XmlDocument();

        XmlNode xmlCharacterPart = doc.CreateElement("character_part");

        XmlAttribute xmlPartX = doc.CreateAttribute("x");
        xmlPartX.Value = part.x.ToString();
        xmlCharacterPart.Attributes.Append(xmlPartX);

        XmlAttribute xmlPartY = doc.CreateAttribute("y");
        xmlPartY.Value = part.y.ToString();
        xmlCharacterPart.Attributes.Append(xmlPartY);

        XmlAttribute xmlPartUrl = doc.CreateAttribute("url");
        xmlPartUrl.Value = part.url;
        xmlCharacterPart.Attributes.Append(xmlPartUrl);

        XmlAttribute xmlPartType = doc.CreateAttribute("type");
        // The type is written as an integer so that serialize can read it back with the same
        // numeric conversion.
        xmlPartType.Value = ((int)part.type).ToString();
        xmlCharacterPart.Attributes.Append(xmlPartType);

        return xmlCharacterPart;
    }

}
