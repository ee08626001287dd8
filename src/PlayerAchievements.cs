/*
 * Tracks five achievement flags for the player and maps them to and from a playerAchievements
 * element, with one True or False attribute per flag. The static string properties give one fixed
 * key per flag, separate from the attribute names used in the XML. PlayerData holds an instance,
 * writes it through deserialize and reads it back through serialize. Any attribute missing on read
 * leaves its flag false.
 */
using System.Xml;

[System.Serializable]
public class PlayerAchievements
{
    public bool superStacker;
    public bool bonusSmighty;
    public bool brainFreeze;
    public bool toppleOver;
    public bool highAchiever;


    /// <summary>
    /// These keys are independent of the XML attribute names, so changing a key does not affect how
    /// saved flags are read back.
    /// </summary>
    public static string SuperStacker
    {
        get
        {
            return "achievement_super_stacker";
        }
    }

    public static string BonusSmighty
    {
        get
        {
            return "achievement_bonus_smighty";
        }
    }

    public static string BrainFreeze
    {
        get
        {
            return "achievement_brain_freeze";
        }
    }

    public static string ToppleOver
    {
        get
        {
            return "achievement_topple_over";
        }
    }

    public static string HighAchiever
    {
        get
        {
            return "achievement_high_achiever";
        }
    }


    public PlayerAchievements()
    {
    }

    /// <summary>
    /// Starts from a new instance, so only the attributes present in the XML overwrite the false
    /// defaults.
    /// </summary>
    public static PlayerAchievements serialize(XmlNode playerAchievements)
    {
        PlayerAchievements achievements = new PlayerAchievements();

        if (playerAchievements.Attributes["superStacker"] != null)
        {
            // Convert.ToBoolean accepts True or False in any letter case, matching what
            // bool.ToString writes below; any other text throws FormatException.
            achievements.superStacker = System.Convert.ToBoolean(playerAchievements.Attributes["superStacker"].Value);
        }

        if (playerAchievements.Attributes["bonusSmighty"] != null)
        {
            achievements.bonusSmighty = System.Convert.ToBoolean(playerAchievements.Attributes["bonusSmighty"].Value);
        }

        if (playerAchievements.Attributes["brainFreeze"] != null)
        {
            achievements.brainFreeze = System.Convert.ToBoolean(playerAchievements.Attributes["brainFreeze"].Value);
        }

        if (playerAchievements.Attributes["toppleOver"] != null)
        {
            achievements.toppleOver = System.Convert.ToBoolean(playerAchievements.Attributes["toppleOver"].Value);
        }

        if (playerAchievements.Attributes["highAchiever"] != null)
        {
            achievements.highAchiever = System.Convert.ToBoolean(playerAchievements.Attributes["highAchiever"].Value);
        }

        return achievements;

    }

    /// <summary>
    /// Always writes all five attributes, so a save written here never relies on the
    /// missing-attribute defaults in serialize.
    /// </summary>
    public static XmlNode deserialize(PlayerAchievements playerAchievements)
    {
        // The node is owned by this temporary document, so PlayerData imports it before appending
        // it.
        XmlDocument doc = new XmlDocument();

        XmlNode xmlPlayerAchievements = doc.CreateElement("playerAchievements");

        XmlAttribute xmlSuperStacker = doc.CreateAttribute("superStacker");
        // bool.ToString gives True or False, which Convert.ToBoolean reads back.
        xmlSuperStacker.Value = playerAchievements.superStacker.ToString();
        xmlPlayerAchievements.Attributes.Append(xmlSuperStacker);

        XmlAttribute xmlBonusSmighty = doc.CreateAttribute("bonusSmighty");
        xmlBonusSmighty.Value = playerAchievements.bonusSmighty.ToString();
        xmlPlayerAchievements.Attributes.Append(xmlBonusSmighty);

        XmlAttribute xmlBrainFreeze = doc.CreateAttribute("brainFreeze");
        xmlBrainFreeze.Value = playerAchievements.brainFreeze.ToString();
        xmlPlayerAchievements.Attributes.Append(xmlBrainFreeze);

        XmlAttribute xmlToppleOver = doc.CreateAttribute("toppleOver");
        xmlToppleOver.Value = playerAchievements.toppleOver.ToString();
        xmlPlayerAchievements.Attributes.Append(xmlToppleOver);

        XmlAttribute xmlHighAchiever = doc.CreateAttribute("highAchiever");
        xmlHighAchiever.Value = playerAchievements.highAchiever.ToString();
        xmlPlayerAchievements.Attributes.Append(xmlHighAchiever);

        return xmlPlayerAchievements;

    }
}
