/*
 * Converts one player theme record to and from a playerTheme XML element that holds the id and two
 * flags as attributes. serialize reads an element into a new instance, and deserialize builds a
 * new element from an instance.
 */
using System;
using System.Xml;

[System.Serializable]
public class PlayerTheme
{   
    public int id;
    public bool purchased;
    public bool selsected;

    public PlayerTheme()
    {

    }

    public static PlayerTheme serialize(XmlNode xml)
    {
        PlayerTheme theme = new PlayerTheme();

        // A missing attribute leaves its field at the default. An id that is not numeric, or that
        // falls outside the Int16 range, makes Convert throw.
        if (xml.Attributes["id"] != null)
        {
            theme.id = System.Convert.ToInt16(xml.Attributes["id"].Value);
        }

        if (xml.Attributes["purchased"] != null)
        {
            theme.purchased = System.Convert.ToBoolean(xml.Attributes["purchased"].Value);
        }

        if (xml.Attributes["selsected"] != null)
        {
            theme.selsected = System.Convert.ToBoolean(xml.Attributes["selsected"].Value);
        }

        return theme;
    }

    public static XmlNode deserialize(PlayerTheme theme)
    {
        XmlDocument xml = new XmlDocument();
        XmlNode theme_xml = xml.CreateElement("playerTheme");

        XmlAttribute id_xml = xml.CreateAttribute("id");
        id_xml.Value = theme.id.ToString();
        theme_xml.Attributes.Append(id_xml);

        XmlAttribute purchased_xml = xml.CreateAttribute("purchased");
        // bool.ToString writes True or False, which Convert.ToBoolean reads back regardless of
        // case, so the flags survive a round trip.
        purchased_xml.Value = theme.purchased.ToString();
        theme_xml.Attributes.Append(purchased_xml);

        XmlAttribute selsected_xml = xml.CreateAttribute("selsected");
        selsected_xml.Value = theme.selsected.ToString();
        theme_xml.Attributes.Append(selsected_xml);

        return theme_xml;
    }
}
