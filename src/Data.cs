/*
 * A singleton that holds three persisted records (game info, game data and player data) and reads
 * and writes each as a binary-serialized file in the persistent data folder. Load reads them in
 * that order, stops at the first one that fails and raises an event for it; when no game info file
 * exists it creates empty records instead. Saving all writes game data, then game info, which
 * embeds an XML form of player data, then player data. A hashtable of smighties keyed by id is
 * rebuilt after a successful load or Update and backs GetSmightyById; the other getters scan
 * arrays linearly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Data
{

    #region Variables

    public static string InternalStoragePath;
    public static string ExternalStoragePath;

    /**
     * Build version.
     */
    public readonly float buildVersion = 5.0f;

    /**
     * Data version.
     */
    public readonly float dataVersion = 0.43f;

    public GameInfo gameInfo;
    public GameData gameData;
    public PlayerData playerData;

    /// <summary>
    /// Smighties keyed by id and rebuilt by createMaps. It stays null until then, and in that case
    /// GetSmightyById catches the resulting exception and returns null.
    /// </summary>
    private System.Collections.Hashtable smightiesMap;

    /// <summary>
    /// These paths are built when the instance is constructed, so all three files sit side by side
    /// in the persistent data folder.
    /// </summary>
    private string gameInfoUrl = Application.persistentDataPath + "/gameInfo.ssd";
    private string gameDataUrl = Application.persistentDataPath + "/gameData.ssd";
    private string playerDataUrl = Application.persistentDataPath + "/playerData.ssd";

    private static Data instance;

    #endregion

    #region Events

    public delegate void GameDataDispatcher(GameData gameData);

    public static event GameDataDispatcher OnLoaded;
    public static event GameDataDispatcher OnSaved;
    public static event GameDataDispatcher OnNotInitialized;
    public static event GameDataDispatcher OnRebuildGameData;

    public delegate void PlayerDataDispatcher(PlayerData playerData);

    public static event PlayerDataDispatcher OnRebuildPlayerData;

    public delegate void EmptyDispatcher();

    public static event EmptyDispatcher OnGameInfoError;
    public static event EmptyDispatcher OnDataLoadException;
    #endregion

    #region Singleton

    /**
    * Constructor creates singleton instance.
    */
    public Data()
    {
        // Only one instance may exist: a second constructor call throws, while getInstance creates
        // the first one lazily.
        if (instance != null)
        {
            throw new System.ApplicationException("Data is Singleton class and there can be only one instance! Use getInstance method instead of constructor!");
        }

        instance = this;
        // Set in the constructor, before any BinaryFormatter in this class is created, since Load
        // and every save method use one.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    /**
    * Get instace of singleton.
    * 
    * @return Instance of data singleton.
    */
    public static Data getInstance()
    {
        if (instance == null)
        {
            instance = new Data();
        }

        return instance;
    }

    #endregion

    #region Public Methods

    public void Load()
    {
        Debug.Log("DATA LOAD");
        // Only the game info file's existence is checked. If it exists but a later file does not,
        // File.Open throws FileNotFoundException and that record's catch handles it like an
        // unreadable file.
        if (System.IO.File.Exists(gameInfoUrl))
        {

            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (System.IO.FileStream file = System.IO.File.Open(gameInfoUrl, System.IO.FileMode.Open))
                {
                    gameInfo = (GameInfo)bf.Deserialize(file);
                }

            }
            catch (System.Exception e)
            {
                Debug.Log("UNABLE TO READ GAME INFO");
                Debug.LogError(e);

                // A game info failure raises no rebuild event and leaves all three fields as they
                // were.
                if (OnGameInfoError != null)
                {
                    OnGameInfoError();
                }


                return;
            }

            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (System.IO.FileStream file = System.IO.File.Open(gameDataUrl, System.IO.FileMode.Open))
                {
                    gameData = (GameData)bf.Deserialize(file);
                }

            }
            catch (System.Exception e)
            {
                Debug.Log("UNABLE TO READ GAME DATA");
                Debug.LogError(e);

                // Handlers receive a fresh GameData, but this method does not assign it to
                // gameData, and player data is not read after this return.
                if (OnRebuildGameData != null)
                {
                    OnRebuildGameData(new GameData());
                }

                return;
            }

            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (System.IO.FileStream file = System.IO.File.Open(playerDataUrl, System.IO.FileMode.Open))
                {
                    playerData = (PlayerData)bf.Deserialize(file);
                }
                Debug.Log("PLAYER DATA LOADED");
            }
            catch (System.Exception e)
            {
                Debug.Log("UNABLE TO READ PLAYER DATA");
                Debug.LogError(e);

                // As above, the fresh PlayerData goes only to handlers. gameInfo and gameData stay
                // loaded, but no maps are built and OnLoaded does not fire.
                if (OnRebuildPlayerData != null)
                {
                    OnRebuildPlayerData(new PlayerData());
                }

                return;
            }

            try
            {
                // Exceptions from createMaps, such as a null smighties array, and exceptions from
                // OnLoaded handlers both land in the catch below.
                createMaps();

                if (OnLoaded != null)
                {
                    OnLoaded(gameData);
                }
                Debug.Log("DATA LOADED");

            }
            catch (System.Exception e)
            {
                Debug.Log("DATA LOAD EXCEPTION");
                Debug.LogError(e);

                if (OnDataLoadException != null)
                {
                    OnDataLoadException();
                }

            }
        }
        else
        {
            // No game info file means first run: fresh records are created in memory only, nothing
            // is written, and smightiesMap stays null.
            initialize();
        }
    }

    /**
     * Save all data.
     */
    public void Save()
    {
        Debug.Log("SAVE ALL! - " + Application.persistentDataPath);
        // Order matters here, because SavePlayerData writes game info before player data. Each
        // save swallows its own exceptions, so OnSaved fires even when a write failed.
        SaveGameData();
        SavePlayerData();

        if (OnSaved != null)
        {
            OnSaved(gameData);
        }
    }

    /**
    * Save game info.
    */
    public void SaveGameInfo()
    {
        try
        {
            // Game info embeds the XML text that PlayerData.deserialize produces from the current
            // player data; if that call throws, the game info file is not rewritten.
            gameInfo.consciousness = PlayerData.deserialize(playerData).OuterXml;

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // File.Create replaces the contents of any existing file.
            using (var file = System.IO.File.Create(gameInfoUrl))
            {
                bf.Serialize(file, gameInfo);
            }
            Debug.Log("GAME INFO SAVED");

        }
        catch (System.Exception)
        {
            Debug.Log("UNABLE TO SAVE GAME INFO!");
        }


    }

    /**
    * Save game data.
    */
    public void SaveGameData()
    {
        try
        {
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var file = System.IO.File.Create(gameDataUrl))
            {
                bf.Serialize(file, gameData);
            }
            Debug.Log("GAME DATA SAVED!");
        }
        catch (System.Exception)
        {
            Debug.Log("UNABLE TO SAVE GAME DATA!");
        }


    }

    /**
     * Save player data.
     */
    public void SavePlayerData()
    {
        try
        {
            // SaveGameInfo catches its own errors, so a failure there does not stop player data
            // from being written.
            SaveGameInfo();

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var file = System.IO.File.Create(playerDataUrl))
            {
                bf.Serialize(file, playerData);
            }
            Debug.Log("PLAYER DATA SAVED!");

        }
        catch (System.Exception)
        {
            Debug.Log("UNABLE TO SAVE PLAYER DATA!");
        }

    }

    /// <summary>
    /// Replaces the game data, rebuilds the id map and then writes all three files, not only game
    /// data.
    /// </summary>
    public void Update(GameData data)
    {
        gameData = data;
        createMaps();
        Save();
    }

    #endregion

    #region Private Methods

    private void initialize()
    {
        gameInfo = new GameInfo();
        // Stamps the current dataVersion (0.43) into the new game info.
        gameInfo.dataVersion = dataVersion;

        gameData = new GameData();

        playerData = new PlayerData();


        if (OnNotInitialized != null)
        {
            OnNotInitialized(gameData);
        }
    }

    private void createMaps()
    {

        smightiesMap = new System.Collections.Hashtable();


        // Assignment goes through the indexer, so duplicate ids keep the later entry: two
        // smighties with id 3 leave only the second one in the map.
        foreach (Smighty smighty in gameData.smighties)
        {
            smightiesMap[smighty.id] = smighty;
        }
    }

    #endregion

    #region Getters

    public Smighty GetSmightyById(int id)
    {
        Smighty smighty = null;
        try
        {
            // A Hashtable returns null for a missing key, so an unknown id yields null without an
            // exception.
            smighty = (Smighty)smightiesMap[id];
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        return smighty;
    }

    public List<Smighty> GetSmightiesByThemeId(int themeId)
    {

        // A new list is returned on each call, and it is empty when no smighty has that theme id.
        List<Smighty> smighties = new List<Smighty>();

        for (var i = 0; i < gameData.smighties.Length; i++)
        {
            if (gameData.smighties[i].themeId == themeId)
            {
                smighties.Add(gameData.smighties[i]);
            }
        }

        return smighties;
    }

    public Theme GetThemeById(int id)
    {

        // Linear scan that returns the first match, or null if none matches.
        for (var i = 0; i < gameData.themes.Length; i++)
        {
            if (gameData.themes[i].id == id)
            {
                return gameData.themes[i];
            }
        }

        return null;
    }

    public Theme GetThemeByProductId(string id)
    {

        for (var i = 0; i < gameData.themes.Length; i++)
        {
            // String equality compares by value, so a null id matches a theme whose productId is
            // null.
            if (gameData.themes[i].productId == id)
            {
                return gameData.themes[i];
            }
        }

        return null;
    }



    public Theme GetSelectedTheme()
    {
        // Returns the first player theme flagged selsected, resolved to its game theme. The result
        // is null when no theme is flagged or when its id is not among gameData.themes.
        for (var i = 0; i < playerData.themes.Count; i++)
        {
            if (playerData.themes[i].selsected)
            {
                return GetThemeById(playerData.themes[i].id);
            }
        }

        return null;
    }

    public PlayerTheme GetPlayerThemeById(int id)
    {
        for (var i = 0; i < playerData.themes.Count; i++)
        {
            if (playerData.themes[i].id == id)
            {
                return playerData.themes[i];
            }
        }

        return null;
    }

    public Product GetProductById(string id)
    {
        for (int i = 0; i < gameData.products.Length; i++)
        {
            if (gameData.products[i].id == id)
            {
                return gameData.products[i];
            }
        }

        return null;
    }

    public Product GetProductByType(EProductTypes type)
    {
        for (int i = 0; i < gameData.products.Length; i++)
        {
            // The enum is cast to int because products store their type as an int.
            if (gameData.products[i].type == (int)type)
            {
                return gameData.products[i];
            }
        }

        return null;
    }

    public string[] GetProductIds()
    {
        List<string> ids = new List<string>();

        // Ids come out in product order, and duplicates are kept.
        for (int i = 0; i < gameData.products.Length; i++)
        {
            ids.Add(gameData.products[i].id);
        }

        return ids.ToArray();
    }

    #endregion


    #region Helpers

    public float RandomNumber(float from, float to)
    {
        float randNumber = UnityEngine.Random.Range(from, to);

        // Sixteen draws are made in total and only the last is returned, so each call advances
        // UnityEngine.Random's state sixteen times. The float overload includes both bounds.
        for (int i = 0; i < 15; i++)
        {
            randNumber = UnityEngine.Random.Range(from, to);
        }

        return randNumber;
    }


    #endregion

}
