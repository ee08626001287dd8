/*
 * Boots the game through its entry scene and checks what lands on disk and in the data singletons.
 * A first run writes three .ssd files and picks defaults, and a later run reads them back. A
 * changed data version or an unreadable file makes the boot rebuild data while keeping the
 * player's high score. Each later-run test writes through Data, calls Restart, boots again and
 * reads what survived.
 */
using System.IO;
using System.Linq;
using Mitatro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The boot through the Entry scene to the main menu, on a first and on later runs.
public class BootTests : GameTest
{
	[Fact]
	public void FirstRunMakesAndSavesTheDataAndOpensTheMainMenu()
	{
		Boot();

		Data data = Data.getInstance();
		Assert.Equal("Landing", SceneManager.GetActiveScene().name);
		// The three files match the gameInfo, playerData and gameData names used in the tests
		// below.
		Assert.Equal(3, Directory.GetFiles(DataFolder, "*.ssd").Length);
		// Only theme 1 starts purchased and selected; theme 2 is locked.
		Assert.Equal(1, data.GetSelectedTheme().id);
		Assert.True(data.GetPlayerThemeById(1).purchased);
		Assert.False(data.GetPlayerThemeById(2).purchased);
		Assert.Equal("en", TranslationManager.Instance.DefaultLanguage.code);
		Assert.True(IAPManager.Instance.IsInitialized);
		Assert.NotNull(data.GetSmightiesByThemeId(1)[0].character[0].sprite);
		Assert.True(GameObject.FindObjectOfType<MainMenuScreen>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheDeviceLanguageIsTakenWhenTheGameHasIt()
	{
		Application.systemLanguage = SystemLanguage.German;
		Boot();
		Assert.Equal("de", TranslationManager.Instance.DefaultLanguage.code);

		Restart();
		Application.systemLanguage = SystemLanguage.Czech;
		// Deleting gameInfo.ssd makes the next boot choose the language again. The game has no
		// Czech, so English is expected.
		File.Delete(Path.Combine(DataFolder, "gameInfo.ssd"));
		Boot();
		Assert.Equal("en", TranslationManager.Instance.DefaultLanguage.code);
	}

	[Fact]
	public void LaterRunLoadsTheSavedData()
	{
		Boot();
		Data.getInstance().playerData.highScore = 77;
		Data.getInstance().SavePlayerData();

		Restart();
		Boot();

		Assert.Equal(77, Data.getInstance().playerData.highScore);
		Assert.Equal("Landing", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AnotherDataVersionReloadsTheConfigAndRebuildsThePlayerData()
	{
		Boot();
		Data data = Data.getInstance();
		data.playerData.highScore = 77;
		// An old dataVersion saved with the player data, together with an emptied theme list, must
		// make the next boot reload the config. The two themes come back while the high score of
		// 77 stays.
		data.gameInfo.dataVersion = 0.1f;
		data.SavePlayerData();
		data.gameData.themes = new Theme[0];
		data.SaveGameData();

		Restart();
		Boot();

		data = Data.getInstance();
		Assert.Equal(data.dataVersion, data.gameInfo.dataVersion);
		Assert.Equal(2, data.gameData.themes.Length);
		Assert.Equal(77, data.playerData.highScore);
		Assert.Equal(1, data.GetSelectedTheme().id);
		Assert.Equal("Landing", SceneManager.GetActiveScene().name);
	}

	[Theory]
	[InlineData("playerData.ssd")]
	[InlineData("gameData.ssd")]
	public void UnreadableDataIsRebuilt(string file)
	{
		Boot();
		Data.getInstance().playerData.highScore = 77;
		Data.getInstance().SavePlayerData();
		// The file is replaced with text that cannot be read back as saved data.
		File.WriteAllText(Path.Combine(DataFolder, file), "broken");

		Restart();
		Boot();

		Data data = Data.getInstance();
		// The unreadable file was closed (/proc/self/fd lists the files the process holds open).
		Assert.DoesNotContain(Path.Combine(DataFolder, file), Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget));
		Assert.Equal(77, data.playerData.highScore);
		Assert.Equal(2, data.gameData.themes.Length);
		Assert.Equal("Landing", SceneManager.GetActiveScene().name);
	}
}
