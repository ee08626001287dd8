/*
 * Holds a theme's identity, asset strings and decorative objects, and converts them to and from a
 * theme XML element. serialize reads eight attributes and one ThemeObject per direct object child;
 * deserialize writes the same attributes and children. The Sprite fields are marked NonSerialized,
 * and neither method reads or writes them, so they stay null after parsing.
 */
using System;
using System.Xml;
using UnityEngine;

[System.Serializable]
public class Theme
{
    public int id;
    public string name;
    public string productId;
    public string backgroundColor;
    public string plate;
    /// <summary>
    /// NonSerialized keeps the loaded sprite out of serialized data; only the string field above it
    /// is stored.
    /// </summary>
    [System.NonSerialized]
    public Sprite plateSprite;
    public string footer;
    [System.NonSerialized]
    public Sprite footerSprite;
    public string background;
    [System.NonSerialized]
    public Sprite backgroundSprite;
    public string thumb;
    [System.NonSerialized]
    public Sprite thumbSprite;
    public ThemeObject[] objects;

    public Theme()
    {

    }

    public static Theme serialize(XmlNode xml)
    {
        Theme theme = new Theme();

        if (xml.Attributes["id"] != null)
        {
            // An id that is not numeric, or that falls outside the Int16 range, makes Convert
            // throw and ends the parse.
            theme.id = System.Convert.ToInt16(xml.Attributes["id"].Value);
        }

        if (xml.Attributes["name"] != null)
        {
            theme.name = xml.Attributes["name"].Value;
        }

        if (xml.Attributes["productId"] != null)
        {
            theme.productId = xml.Attributes["productId"].Value;
        }

        if (xml.Attributes["backgroundColor"] != null)
        {
            theme.backgroundColor = xml.Attributes["backgroundColor"].Value;
        }

        if (xml.Attributes["plate"] != null)
        {
            theme.plate = xml.Attributes["plate"].Value;
        }

        if (xml.Attributes["footer"] != null)
        {
            theme.footer = xml.Attributes["footer"].Value;
        }

        if (xml.Attributes["background"] != null)
        {
            theme.background = xml.Attributes["background"].Value;
        }

        if (xml.Attributes["thumb"] != null)
        {
            theme.thumb = xml.Attributes["thumb"].Value;
        }

        // The path only matches direct children named object, in document order, so nested
        // elements are skipped.
        XmlNodeList objectsNodes = xml.SelectNodes("object");

        if(objectsNodes != null)
        {
            // A theme element with no object children gets a zero-length array.
            theme.objects = new ThemeObject[objectsNodes.Count];

            for (int i = 0; i < objectsNodes.Count; i++)
            {
                theme.objects[i] = ThemeObject.serialize(objectsNodes[i]);
            }
        }

        return theme;
    }

    /// <summary>
    /// Builds in a new XmlDocument, so callers must import the returned element before placing it
    /// in their own document.
    /// </summary>
    public static XmlNode deserialize(Theme theme)
    {
        XmlDocument xml = new XmlDocument();
        XmlNode theme_xml = xml.CreateElement("theme");

        XmlAttribute id_xml = xml.CreateAttribute("id");
        id_xml.Value = theme.id.ToString();
        theme_xml.Attributes.Append(id_xml);

        XmlAttribute name_xml = xml.CreateAttribute("name");
        name_xml.Value = theme.name;
        theme_xml.Attributes.Append(name_xml);

        XmlAttribute productId_xml = xml.CreateAttribute("productId");
        productId_xml.Value = theme.productId;
        theme_xml.Attributes.Append(productId_xml);

        XmlAttribute backgroundColor_xml = xml.CreateAttribute("backgroundColor");
        backgroundColor_xml.Value = theme.backgroundColor;
        theme_xml.Attributes.Append(backgroundColor_xml);

        XmlAttribute plate_xml = xml.CreateAttribute("plate");
        plate_xml.Value = theme.plate;
        theme_xml.Attributes.Append(plate_xml);

        XmlAttribute footer_xml = xml.CreateAttribute("footer");
        footer_xml.Value = theme.footer;
        theme_xml.Attributes.Append(footer_xml);

        XmlAttribute background_xml = xml.CreateAttribute("background");
        background_xml.Value = theme.background;
        theme_xml.Attributes.Append(background_xml);

        XmlAttribute thumb_xml = xml.CreateAttribute("thumb");
        thumb_xml.Value = theme.thumb;
        theme_xml.Attributes.Append(thumb_xml);

        // A null objects array writes a theme element with no object children, and parsing that
        // element gives an empty array rather than null.
        if (theme.objects != null)
        {
            foreach (ThemeObject theme_object in theme.objects) 
            {
                // Each object node comes from the document that ThemeObject.deserialize creates,
                // so ImportNode deep-copies it into this document; appending it directly would
                // throw.
                theme_xml.AppendChild(xml.ImportNode(ThemeObject.deserialize(theme_object), true));
            }
        }

        return theme_xml;
    }
}
