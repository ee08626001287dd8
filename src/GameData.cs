/*
 * Gathers all game content (smighties, settings, themes, languages, translations and products) and
 * maps it to and from a gameData XML tree. serialize reads a settings child and five wrapper
 * elements, each holding repeated item elements, and hands every item to that type's own static
 * serialize. deserialize does the reverse: it collects each child type's node and copies it into
 * one new document with ImportNode, because each child builds its node in a separate XmlDocument.
 * The result is a detached element that the caller must import in the same way.
 */
using System.Xml;

using Mitatro;

[System.Serializable]
public class GameData
{
    public Smighty[] smighties;
    public GameSettings settings;
    public Theme[] themes;
    public Language[] languages;
    public Translation[] translations;
    public Product[] products;


    public GameData()
    {
    }

    public static GameData serialize(XmlNode gameData)
    {
        GameData saveData = new GameData();

        // A settings child is required, because GameSettings.serialize reads the attributes of the
        // node it receives directly, and a missing element would reach it as null.
        saveData.settings = GameSettings.serialize(gameData["settings"]);

        // The path is relative to gameData. A missing wrapper matches nothing and gives an empty
        // list, so the array has length 0 rather than null, and the same holds for each collection
        // below.
        XmlNodeList xmlSmightyList = gameData.SelectNodes("smighties/smighty");
        saveData.smighties = new Smighty[xmlSmightyList.Count];

        for (var i = 0; i < xmlSmightyList.Count; i++)
        {
            saveData.smighties[i] = Smighty.serialize(xmlSmightyList[i]);
        }


        XmlNodeList xmlThemesList = gameData.SelectNodes("themes/theme");
        saveData.themes = new Theme[xmlThemesList.Count];

        for (var i = 0; i < xmlThemesList.Count; i++)
        {
            saveData.themes[i] = Theme.serialize(xmlThemesList[i]);
        }


        XmlNodeList xmlLanguageList = gameData.SelectNodes("languages/language");
        saveData.languages = new Language[xmlLanguageList.Count];

        for (var i = 0; i < xmlLanguageList.Count; i++)
        {
            saveData.languages[i] = Language.serialize(xmlLanguageList[i]);
        }


        XmlNodeList xmlTranslationList = gameData.SelectNodes("translations/translation");
        saveData.translations = new Translation[xmlTranslationList.Count];

        for (var i = 0; i < xmlTranslationList.Count; i++)
        {
            saveData.translations[i] = Translation.serialize(xmlTranslationList[i]);
        }

        // The array keeps the document order of the product elements, so product indexes match
        // their position in the XML.
        XmlNodeList xmlProductsList = gameData.SelectNodes("products/product");
        saveData.products = new Product[xmlProductsList.Count];

        for (var i = 0; i < xmlProductsList.Count; i++)
        {
            saveData.products[i] = Product.serialize(xmlProductsList[i]);
        }

        return saveData;

    }

    public static XmlNode deserialize(GameData gameData)
    {
        XmlDocument doc = new XmlDocument();

        // All five wrappers are appended even when their arrays are null, so the output always
        // contains every container, possibly empty, and settings comes last after them.
        XmlNode xmlGameData = doc.CreateElement("gameData");

        XmlNode xmlSmighties = doc.CreateElement("smighties");
        XmlNode xmlThemes = doc.CreateElement("themes");
        XmlNode xmlLanguages = doc.CreateElement("languages");
        XmlNode xmlTranslations = doc.CreateElement("translations");
        XmlNode xmlProducts = doc.CreateElement("products");

        xmlGameData.AppendChild(xmlSmighties);
        xmlGameData.AppendChild(xmlThemes);
        xmlGameData.AppendChild(xmlLanguages);
        xmlGameData.AppendChild(xmlTranslations);
        xmlGameData.AppendChild(xmlProducts);

        if (gameData.smighties != null)
        {
            foreach (Smighty smighty in gameData.smighties)
            {
                // The deep import copies the whole subtree, so any attributes and children the
                // child type wrote come along.
                xmlSmighties.AppendChild(doc.ImportNode(Smighty.deserialize(smighty), true));
            }
        }

        if (gameData.themes != null)
        {
            foreach (Theme theme in gameData.themes)
            {
                xmlThemes.AppendChild(doc.ImportNode(Theme.deserialize(theme), true));
            }
        }

        if (gameData.languages != null)
        {
            foreach (Language language in gameData.languages)
            {
                xmlLanguages.AppendChild(doc.ImportNode(Language.deserialize(language), true));
            }
        }

        if (gameData.translations != null)
        {
            foreach (Translation translation in gameData.translations)
            {
                xmlTranslations.AppendChild(doc.ImportNode(Translation.deserialize(translation), true));
            }
        }

        if (gameData.products != null)
        {
            foreach (Product product in gameData.products)
            {
                xmlProducts.AppendChild(doc.ImportNode(Product.deserialize(product), true));
            }
        }

        // When settings is null no settings element is written, and that XML could not be read
        // back by serialize, which needs the element.
        if (gameData.settings != null)
        {
            xmlGameData.AppendChild(doc.ImportNode(GameSettings.deserialize(gameData.settings), true));
        }

        return xmlGameData;
    }
}
