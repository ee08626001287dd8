/*
 * Converts one theme object's url to and from an object element; the Sprite field is left out of
 * both directions and out of serialization.
 */
using System;
using System.Xml;
using UnityEngine;

[System.Serializable]
public class ThemeObject
{
    public string url;
    [System.NonSerialized]
    public Sprite sprite;

    public ThemeObject()
    {

    }

    public static ThemeObject serialize(XmlNode xml)
    {
        ThemeObject themeObject = new ThemeObject();

        if (xml.Attributes["url"] != null)
        {
            themeObject.url = xml.Attributes["url"].Value;
        }

        return themeObject;
    }

    public static XmlNode deserialize(ThemeObject theme)
    {
        // Each call uses a new XmlDocument, which is why Theme imports the returned node.
        XmlDocument xml = new XmlDocument();
        XmlNode object_xml = xml.CreateElement("object");

        XmlAttribute url_xml = xml.CreateAttribute("url");
        url_xml.Value = theme.url;
        object_xml.Attributes.Append(url_xml);

        return object_xml;
    }
}
