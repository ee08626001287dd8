/*
 * Checks that GameData and PlayerData survive a write to XML and a read back, and that Data writes
 * its files and reads them back into a new instance. In this code deserialize turns an object into
 * an XmlNode and serialize reads a node into a new object, so each round trip compares the XML
 * written from the original with the XML written from the copy. Config reads GameData from the
 * first child of the shipped config.xml.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Mitatro;
using Xunit;

// The saved data, each data class to XML and back, and Data's three files.
public class DataTests : GameTest
{
	private static GameData Config()
	{
		XmlDocument xml = new XmlDocument();
		xml.Load(Path.Combine(StreamingAssets, "config.xml"));
		return GameData.serialize(xml.FirstChild);
	}

	private static XmlNode Node(XmlNode detached)
	{
		XmlDocument doc = new XmlDocument();
		// Imports the written node into a new document and appends it there, so the node that is
		// read back has a document of its own.
		return doc.AppendChild(doc.ImportNode(detached, true));
	}

	[Fact]
	public void GameDataGoesToXmlAndBackUnchanged()
	{
		GameData data = Config();
		string xml = GameData.deserialize(data).OuterXml;
		GameData back = GameData.serialize(Node(GameData.deserialize(data)));

		// Equal XML covers every field the writer emits, while the asserts below check nested
		// arrays and lists by value.
		Assert.Equal(xml, GameData.deserialize(back).OuterXml);
		Assert.Equal(data.smighties[1].character.Length, back.smighties[1].character.Length);
		Assert.NotEmpty(back.smighties[1].character);
		Assert.Equal(data.settings.spawningRules.Length, back.settings.spawningRules.Length);
		Assert.Equal("en", back.languages[0].code);
		Assert.Equal(data.products.Length, back.products.Length);
	}

	[Fact]
	public void PlayerDataGoesToXmlAndBack()
	{
		PlayerData player = new PlayerData { score = 120, highScore = 40000, adsCounter = 33000, lives = 2, useAccelerometer = true, showAds = false };
		player.currentLanguage = new Language { code = "de", name = "German", description = "Deutsch" };
		player.smighties = new List<int> { 1, 1, 2 };
		player.themes.Add(new PlayerTheme { id = 2, purchased = true, selsected = true });
		player.achievements.brainFreeze = true;

		PlayerData back = PlayerData.serialize(Node(PlayerData.deserialize(player)));

		Assert.Equal(PlayerData.deserialize(player).OuterXml, PlayerData.deserialize(back).OuterXml);
		Assert.Equal("de", back.currentLanguage.code);
		Assert.Equal(new List<int> { 1, 1, 2 }, back.smighties);
		Assert.True(back.themes[0].selsected && back.achievements.brainFreeze && back.useAccelerometer);
	}

	[Fact]
	public void DataSavesAndLoadsItsThreeFiles()
	{
		Data data = Data.getInstance();
		data.gameInfo = new GameInfo { dataVersion = data.dataVersion };
		data.playerData = new PlayerData { score = 42 };
		data.playerData.themes.Add(new PlayerTheme { id = 1, purchased = true, selsected = true });
		data.Update(Config());

		Assert.Equal(3, Directory.GetFiles(DataFolder, "*.ssd").Length);

		GameData loaded = null;
		Data.OnLoaded += g => loaded = g;
		// Clearing the private static instance makes getInstance build a new Data, as on a fresh
		// start of the app, while the three files stay in DataFolder.
		typeof(Data).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		Data again = Data.getInstance();
		again.Load();

		Assert.NotSame(data, again);
		Assert.Equal(42, again.playerData.score);
		Assert.Equal(1, again.GetSelectedTheme().id);
		// The handler added before the load must receive the very GameData that the new instance
		// holds.
		Assert.Same(again.gameData, loaded);
		Assert.Equal(data.dataVersion, again.gameInfo.dataVersion);
		Assert.Contains("score", again.gameInfo.consciousness);
	}
}
