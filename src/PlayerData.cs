/*
 * Holds the player's saved state: sound and notification toggles, ad flags and counter, scores,
 * lives, input and tutorial flags, the chosen language, achievements, owned smighty ids and
 * themes. It also converts that state to and from a playerData element. serialize starts from a
 * new instance, so any absent attribute or child keeps its field initializer: music, fx and
 * showAds are true, other flags false, numbers 0, the lists empty and achievements a new object.
 * The language, achievements and themes are converted by their own types, and their nodes are
 * imported into this document. deserialize writes every attribute and both list wrappers each
 * time.
 */
using System.Collections.Generic;
using System.Xml;

using Mitatro;

[System.Serializable]
public class PlayerData
{

    /// <summary>
    /// These three default to true, so a save that lacks their attributes turns music, effects and
    /// ads on.
    /// </summary>
    public bool music = true;
    public bool fx = true;
    public bool notifications;
    public bool showAds = true;

    public bool androidGC;

    public bool rewarded;
    public int adsCounter;

    public int score;
    public int highScore;
    public int lives;

    public bool useAccelerometer;
    public bool tutorialComplete;

    /// <summary>
    /// This stays null unless a language child is present; while it is null, deserialize writes no
    /// language element.
    /// </summary>
    public Language currentLanguage;
    
    /// <summary>
    /// Initialized here so that a save without achievements still gives a usable object, and so
    /// that deserialize always writes an achievements element.
    /// </summary>
    public PlayerAchievements achievements = new PlayerAchievements();

    /// <summary>
    /// Owned smighty ids as plain integers, each written as the text of its own smighty element.
    /// </summary>
    public List<int> smighties = new List<int>();
    public List<PlayerTheme> themes = new List<PlayerTheme>();

    public PlayerData()
    {
    }

    public static PlayerData serialize(XmlNode playerData)
    {
        PlayerData userData = new PlayerData();

        if (playerData.Attributes["useAccelerometer"] != null)
        {
            userData.useAccelerometer = System.Convert.ToBoolean(playerData.Attributes["useAccelerometer"].Value);
        }

        if (playerData.Attributes["tutorialComplete"] != null)
        {
            userData.tutorialComplete = System.Convert.ToBoolean(playerData.Attributes["tutorialComplete"].Value);
        }

        if (playerData.Attributes["music"] != null)
        {
            userData.music = System.Convert.ToBoolean(playerData.Attributes["music"].Value);
        }

        if (playerData.Attributes["fx"] != null)
        {
            userData.fx = System.Convert.ToBoolean(playerData.Attributes["fx"].Value);
        }

        if (playerData.Attributes["notifications"] != null)
        {
            userData.notifications = System.Convert.ToBoolean(playerData.Attributes["notifications"].Value);
        }

        if (playerData.Attributes["showAds"] != null)
        {
            userData.showAds = System.Convert.ToBoolean(playerData.Attributes["showAds"].Value);
        }

        if (playerData.Attributes["androidGC"] != null)
        {
            userData.androidGC = System.Convert.ToBoolean(playerData.Attributes["androidGC"].Value);
        }

        if (playerData.Attributes["rewarded"] != null)
        {
            userData.rewarded = System.Convert.ToBoolean(playerData.Attributes["rewarded"].Value);
        }

        if (playerData.Attributes["adsCounter"] != null)
        {
            userData.adsCounter = System.Convert.ToInt32(playerData.Attributes["adsCounter"].Value);
        }

        if (playerData.Attributes["score"] != null)
        {
            userData.score = System.Convert.ToInt32(playerData.Attributes["score"].Value);
        }

                if (playerData.Attributes["highScore"] != null)
        {
            userData.highScore = System.Convert.ToInt32(playerData.Attributes["highScore"].Value);
        }

        if (playerData.Attributes["lives"] != null)
        {
            userData.lives = System.Convert.ToInt32(playerData.Attributes["lives"].Value);
        }

        // Looks up the first direct child element named language; any other element name is not
        // read as the language.
        if (playerData["language"] != null)
        {
            userData.currentLanguage = Language.serialize(playerData["language"]);
        }

        // Accepts a child named either achievements or playerAchievements, and prefers
        // achievements when both exist. PlayerAchievements.deserialize writes playerAchievements,
        // so saves written by this class load through the second name.
        XmlNode xmlAchievements = playerData["achievements"] ?? playerData["playerAchievements"];
        if (xmlAchievements != null)
        {
            userData.achievements = PlayerAchievements.serialize(xmlAchievements);
        }

        // A missing playerSmighties wrapper matches nothing, so the list stays empty.
        XmlNodeList playerSmighties = playerData.SelectNodes("playerSmighties/smighty");
        if (playerSmighties != null)
        {
            for (int i = 0; i < playerSmighties.Count; i++)
            {
                // Each id is parsed with ToInt16, so only text within -32768 to 32767 loads, even
                // though the list holds ints. For example, an element with text 12 adds 12.
                userData.smighties.Add(System.Convert.ToInt16(playerSmighties.Item(i).InnerText));    
            }
        }

        XmlNodeList playerThemes = playerData.SelectNodes("playerThemes/playerTheme");
        if (playerThemes != null)
        {
            for (int i = 0; i < playerThemes.Count; i++)
            {
                // Theme entries are appended after any that were already in the list; since the
                // instance is new, the list holds only these entries.
                userData.themes.Add(PlayerTheme.serialize(playerThemes.Item(i)));
            }
        }

        return userData;

    }

    public static XmlNode deserialize(PlayerData playerData)
    {
        // Every child node built below ends up owned by this document, including the imported
        // language, achievements and theme nodes.
        XmlDocument doc = new XmlDocument();

        XmlNode xmlPlayerData = doc.CreateElement("playerData");

        XmlNode xmlSmighties = doc.CreateElement("playerSmighties");
        XmlNode xmlThemes = doc.CreateElement("playerThemes");

        XmlAttribute xmlUseAccelerometer = doc.CreateAttribute("useAccelerometer");
        xmlUseAccelerometer.Value = playerData.useAccelerometer.ToString();
        xmlPlayerData.Attributes.Append(xmlUseAccelerometer);

        XmlAttribute xmlTutorialComplete = doc.CreateAttribute("tutorialComplete");
        xmlTutorialComplete.Value = playerData.tutorialComplete.ToString();
        xmlPlayerData.Attributes.Append(xmlTutorialComplete);

        XmlAttribute xmlMusic = doc.CreateAttribute("music");
        xmlMusic.Value = playerData.music.ToString();
        xmlPlayerData.Attributes.Append(xmlMusic);

        XmlAttribute xmlFx = doc.CreateAttribute("fx");
        xmlFx.Value = playerData.fx.ToString();
        xmlPlayerData.Attributes.Append(xmlFx);

        XmlAttribute xmlNotifications = doc.CreateAttribute("notifications");
        xmlNotifications.Value = playerData.notifications.ToString();
        xmlPlayerData.Attributes.Append(xmlNotifications);

        XmlAttribute xmlShowAds = doc.CreateAttribute("showAds");
        xmlShowAds.Value = playerData.showAds.ToString();
        xmlPlayerData.Attributes.Append(xmlShowAds);

        XmlAttribute xmlAndroidGC = doc.CreateAttribute("androidGC");
        xmlAndroidGC.Value = playerData.androidGC.ToString();
        xmlPlayerData.Attributes.Append(xmlAndroidGC);

        XmlAttribute xmlRewarded = doc.CreateAttribute("rewarded");
        xmlRewarded.Value = playerData.rewarded.ToString();
        xmlPlayerData.Attributes.Append(xmlRewarded);

        XmlAttribute xmlAdsCounter = doc.CreateAttribute("adsCounter");
        xmlAdsCounter.Value = playerData.adsCounter.ToString();
        xmlPlayerData.Attributes.Append(xmlAdsCounter);

        XmlAttribute xmlScore = doc.CreateAttribute("score");
        xmlScore.Value = playerData.score.ToString();
        xmlPlayerData.Attributes.Append(xmlScore);

        XmlAttribute xmlHighScore = doc.CreateAttribute("highScore");
        xmlHighScore.Value = playerData.highScore.ToString();
        xmlPlayerData.Attributes.Append(xmlHighScore);
        
        XmlAttribute xmlLives = doc.CreateAttribute("lives");
        xmlLives.Value = playerData.lives.ToString();
        xmlPlayerData.Attributes.Append(xmlLives);

        if (playerData.currentLanguage != null)
        {
            xmlPlayerData.AppendChild(doc.ImportNode(Language.deserialize(playerData.currentLanguage), true));
        }

        if (playerData.achievements != null)
        {
            xmlPlayerData.AppendChild(doc.ImportNode(PlayerAchievements.deserialize(playerData.achievements), true));
        }

        // Ids are written as element text, which matches the InnerText read in serialize.
        for (int i = 0; i < playerData.smighties.Count; i++)
        {
            XmlNode xmlSmighty = doc.CreateElement("smighty");
            xmlSmighty.InnerText = playerData.smighties[i].ToString();
            xmlSmighties.AppendChild(xmlSmighty);
        }

        for (int i = 0; i < playerData.themes.Count; i++)
        {
            // Each theme node comes from a separate document, so it is deep-imported before being
            // added under playerThemes.
            xmlThemes.AppendChild(doc.ImportNode(PlayerTheme.deserialize(playerData.themes[i]), true));
        }

        // The wrappers are appended last, after language and achievements, even when empty.
        // serialize finds children by name and path, so this order does not matter when reading.
        xmlPlayerData.AppendChild(xmlSmighties);
        xmlPlayerData.AppendChild(xmlThemes);

        return xmlPlayerData;
    }
}
