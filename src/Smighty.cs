/*
 * Converts a smighty record, including its array of character parts, to and from XML. serialize
 * reads four attributes and parses each character/character_part node through
 * CharacterPart.serialize. deserialize builds a smighty element with an empty pattern child, plus
 * a character child that holds one imported node per part.
 */
using System;
using System.Xml;

[System.Serializable]
public class Smighty
{   
    public int id;
    public string name;
    public int rarity;
    public int themeId;
    public CharacterPart[] character;

    public Smighty()
    {

    }

    public static Smighty serialize(XmlNode xml)
    {
        Smighty smighty = new Smighty();

        if (xml.Attributes["id"] != null)
        {
            // Id, themeId and rarity all go through Convert.ToInt16, so values outside -32768 to
            // 32767 throw.
            smighty.id = System.Convert.ToInt16(xml.Attributes["id"].Value);
        }

        if (xml.Attributes["themeId"] != null)
        {
            smighty.themeId = System.Convert.ToInt16(xml.Attributes["themeId"].Value);
        }

        if (xml.Attributes["name"] != null)
        {
            smighty.name = xml.Attributes["name"].Value;
        }

        if (xml.Attributes["rarity"] != null)
        {
            smighty.rarity = System.Convert.ToInt16(xml.Attributes["rarity"].Value);
        }

        // Matches character_part elements under the character children of this node, in document
        // order; an empty match list gives a zero-length array.
        XmlNodeList characterPartNodes = xml.SelectNodes("character/character_part");

        if (characterPartNodes != null)
        {
            smighty.character = new CharacterPart[characterPartNodes.Count];

            for (int i = 0; i < characterPartNodes.Count; i++)
            {
                smighty.character[i] = CharacterPart.serialize(characterPartNodes[i]);
            }
        }

        return smighty;
    }

    public static XmlNode deserialize(Smighty smighty)
    {
        XmlDocument xml = new XmlDocument();
        XmlNode pattern_xml = xml.CreateElement("pattern");

        XmlNode smighty_body_xml = xml.CreateElement("character");

        XmlNode smighty_xml = xml.CreateElement("smighty");
        smighty_xml.AppendChild(pattern_xml);
        smighty_xml.AppendChild(smighty_body_xml);

        XmlAttribute id_xml = xml.CreateAttribute("id");
        id_xml.Value = smighty.id.ToString();
        smighty_xml.Attributes.Append(id_xml);

        XmlAttribute themeId_xml = xml.CreateAttribute("themeId");
        themeId_xml.Value = smighty.themeId.ToString();
        smighty_xml.Attributes.Append(themeId_xml);

        XmlAttribute name_xml = xml.CreateAttribute("name");
        name_xml.Value = smighty.name;
        smighty_xml.Attributes.Append(name_xml);

        XmlAttribute rarity_xml = xml.CreateAttribute("rarity");
        rarity_xml.Value = smighty.rarity.ToString();
        smighty_xml.Attributes.Append(rarity_xml);

        // A null part array writes an empty character element.
        if (smighty.character != null)
        {
            foreach (CharacterPart characterPart in smighty.character)
            {
                // A node owned by another document cannot be appended directly, so each part is
                // deep-copied into this method's document first.
                smighty_body_xml.AppendChild(xml.ImportNode(CharacterPart.deserialize(characterPart), true));
            }
        }

        return smighty_xml;
    }
}
