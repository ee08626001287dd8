/*
 * Holds tunable gameplay numbers (smighty values, bonus multiplier and duration, ad frequency)
 * plus a list of spawning rules, and converts them to and from a settings element. The integer
 * fields travel as attributes. The rules travel as rule elements under a spawningRules wrapper,
 * and each rule is converted by SpawningRules' own methods. GameData calls serialize on its
 * settings child and imports the node that deserialize returns.
 */
using System.Xml;

[System.Serializable]
public class GameSettings
{
    public int goldenSmightyValue;
    public int smightyValue;

    public int bonusMultiplier;
    public int bonusDuration;

    public int adPerRounds;

    public SpawningRules[] spawningRules;


    public GameSettings()
    {
    }

    public static GameSettings serialize(XmlNode xml)
    {
        GameSettings gameSettings = new GameSettings();

        if (xml.Attributes["goldenSmightyValue"] != null)
        {
            // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException
            // beyond int range. A missing attribute keeps the field at 0, which holds for every
            // field here.
            gameSettings.goldenSmightyValue = System.Convert.ToInt32(xml.Attributes["goldenSmightyValue"].Value);
        }

        if (xml.Attributes["smightyValue"] != null)
        {
            gameSettings.smightyValue = System.Convert.ToInt32(xml.Attributes["smightyValue"].Value);
        }

        if (xml.Attributes["bonusMultiplier"] != null)
        {
            gameSettings.bonusMultiplier = System.Convert.ToInt32(xml.Attributes["bonusMultiplier"].Value);
        }

        if (xml.Attributes["bonusDuration"] != null)
        {
            gameSettings.bonusDuration = System.Convert.ToInt32(xml.Attributes["bonusDuration"].Value);
        }

        if (xml.Attributes["adPerRounds"] != null)
        {
            gameSettings.adPerRounds = System.Convert.ToInt32(xml.Attributes["adPerRounds"].Value);
        }

        // A missing wrapper gives an empty list rather than null, so spawningRules ends up as a
        // zero-length array, not null, after any read.
        XmlNodeList xmlSpawningRules = xml.SelectNodes("spawningRules/rule");

        if (xmlSpawningRules != null)
        {
            gameSettings.spawningRules = new SpawningRules[xmlSpawningRules.Count];

            for (var i = 0; i < xmlSpawningRules.Count; i++)
            {
                // Each rule element is converted independently, and the array keeps the order of
                // the rules in the document.
                gameSettings.spawningRules[i] = SpawningRules.serialize(xmlSpawningRules[i]);
            }
        }

        return gameSettings;
    }

    public static XmlNode deserialize(GameSettings gameSettings)
    {
        XmlDocument doc = new XmlDocument();

        XmlNode xmlGameSettings = doc.CreateElement("settings");
        // The wrapper is created up front but attached only when spawningRules is non-null. So a
        // null array writes no spawningRules element, while an empty array writes an empty
        // wrapper.
        XmlNode xmlSpawningRules = doc.CreateElement("spawningRules");

        XmlAttribute xmlGoldenSmightyValue = doc.CreateAttribute("goldenSmightyValue");
        xmlGoldenSmightyValue.Value = gameSettings.goldenSmightyValue.ToString();
        xmlGameSettings.Attributes.Append(xmlGoldenSmightyValue);

        XmlAttribute xmlSmightyValue = doc.CreateAttribute("smightyValue");
        xmlSmightyValue.Value = gameSettings.smightyValue.ToString();
        xmlGameSettings.Attributes.Append(xmlSmightyValue);

        XmlAttribute xmlBonusMultiplier = doc.CreateAttribute("bonusMultiplier");
        xmlBonusMultiplier.Value = gameSettings.bonusMultiplier.ToString();
        xmlGameSettings.Attributes.Append(xmlBonusMultiplier);

        XmlAttribute xmlBonusDuration = doc.CreateAttribute("bonusDuration");
        xmlBonusDuration.Value = gameSettings.bonusDuration.ToString();
        xmlGameSettings.Attributes.Append(xmlBonusDuration);

        XmlAttribute xmlAdPerRounds = doc.CreateAttribute("adPerRounds");
        xmlAdPerRounds.Value = gameSettings.adPerRounds.ToString();
        xmlGameSettings.Attributes.Append(xmlAdPerRounds);

        if (gameSettings.spawningRules != null)
        {
            foreach (SpawningRules spawningRule in gameSettings.spawningRules)
            {
                // Each rule's node comes from a separate document, so it is imported as a deep
                // copy before it is appended.
                xmlSpawningRules.AppendChild(doc.ImportNode(SpawningRules.deserialize(spawningRule), true));
            }

            xmlGameSettings.AppendChild(xmlSpawningRules);
        }

        return xmlGameSettings;
    }
}
