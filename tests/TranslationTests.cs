/*
 * Tests the translation manager singleton. A helper adds two languages and three translations to
 * the shared instance before each test. The first test reads lookups back, and the second checks
 * the files the exports write.
 */
using System.IO;
using System.Xml;
using Mitatro;
using Xunit;

// Translations by key and language, the #n# line break, a missing key, and the exports.
public class TranslationTests : GameTest
{
	private static readonly Language English = new Language { code = "en", name = "English", description = "English" };
	private static readonly Language German = new Language { code = "de", name = "German", description = "Deutsch" };

	private static TranslationManager Manager()
	{
		TranslationManager manager = TranslationManager.Instance;
		manager.AddLanguages(new[] { English, German });
		manager.AddTranslations(new[] {
			new Translation { key = "_play", languageCode = "en", content = "Play" },
			new Translation { key = "_play", languageCode = "de", content = "Spielen" },
			new Translation { key = "_error", languageCode = "en", content = "Sign-in failed#n#Try again" },
		});
		return manager;
	}

	[Fact]
	public void LooksUpByKeyAndLanguage()
	{
		TranslationManager manager = Manager();

		Assert.Equal("Spielen", manager.GetTranslationContent("_play", "de"));
		// The stored "#n#" marker comes back as a real newline.
		Assert.Equal("Sign-in failed\nTry again", manager.GetTranslationContent("_error", "en"));
		// A key with no translation returns the key itself.
		Assert.Equal("_missing", manager.GetTranslationContent("_missing", "en"));
		Assert.Same(German, manager.GetLanguageByName("German"));
		Assert.Same(English, manager.GetLanguage("en"));
	}

	[Fact]
	public void ExportsXmlCsvAndUniqueCharacters()
	{
		TranslationManager manager = Manager();
		// DataFolder comes from the GameTest base.
		string xml = Path.Combine(DataFolder, "en.xml"), csv = Path.Combine(DataFolder, "en.csv"), chars = Path.Combine(DataFolder, "chars.txt");

		manager.ExportTranslationsToXml(English, xml);
		manager.ExportTranslationsToCSV(German, csv);
		manager.ExportUniqueCharacters(German, chars);

		XmlDocument doc = new XmlDocument();
		doc.Load(xml);
		// Only English entries are exported, so the count is two.
		Assert.Equal(2, doc.SelectNodes("translations/translation").Count);
		Assert.Equal("Play", doc.SelectSingleNode("translations/translation[@key='_play']").Attributes["value"].Value);
		// Each CSV line is the key, "$ ", the content, then a newline.
		Assert.Equal("_play$ Spielen\n", File.ReadAllText(csv));
		// Characters are kept in first-seen order and case-sensitively across "Spielen" and the
		// description "Deutsch", so the repeated "e" is dropped.
		Assert.Equal("SpielnDutsch", File.ReadAllText(chars));
	}
}
