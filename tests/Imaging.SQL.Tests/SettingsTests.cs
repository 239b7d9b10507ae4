/*
 * Tests that DolphinSettings reads its values from, and writes them to, the Dolphin.ini that
 * StandIn places in the current directory, with Db.Set storing keys first. All tests are in the
 * "Dolphin" collection, so they share one folder and one database and run one after another.
 */
using System.IO;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class SettingsTests
    {
        [Fact]
        public void FlagAndNumberAreReadFromTheIniWithFallbackOnBadText()
        {
            Db.Set("Aquarium", "ShowLogo", "false");
            Db.Set("Aquarium", "EndMovieDelay", "3.5");
            Db.Set("Aquarium", "FontSize", "big");

            Assert.False(DolphinSettings.AQShowLogo);
            Assert.Equal(3.5, DolphinSettings.AQEndMovieDelay);
            // "big" is not a number, so the font size falls back to 1.0.
            Assert.Equal(1.0, DolphinSettings.AQFontSize);

            DolphinSettings.AQLogoOpacity = 0.25;
            // Section and key are read here in a different case from the other tests, so this
            // check relies on case-insensitive lookup and on 0.25 being written as "0.25".
            Assert.Equal("0.25", new IniClass("Dolphin.ini").IniReadValue("aquarium", "LOGOOP", ""));
        }

        [Fact]
        public void LanguageGivesItsLocaleColumnId()
        {
            try
            {
                DolphinSettings.LocaleCultureName = "de-DE";
                Assert.Equal("1031", DolphinSettings.GetLocaleColumnID());
                DolphinSettings.LocaleCultureName = "en-US";
                // en-US is expected to give an empty id, not a number.
                Assert.Equal("", DolphinSettings.GetLocaleColumnID());
            }
            finally
            {
                // The culture is reset so that later tests don't see de-DE or en-US left in the
                // static setting.
                DolphinSettings.LocaleCultureName = "";
            }
        }

        [Fact]
        public void ClearSettingRemovesTheKey()
        {
            Db.Set("Aquarium", "Skin", "Dark");
            DolphinSettings.ClearSetting("Aquarium", "Skin");
            // The default "gone" comes back only when the key is absent, and the raw file text
            // must also have no "Skin=" line left.
            Assert.Equal("gone", new IniClass("dolphin.ini").IniReadValue("Aquarium", "Skin", "gone"));
            Assert.DoesNotContain("Skin=", File.ReadAllText(Path.Combine(StandIn.Folder, "Dolphin.ini")));
        }

        [Fact]
        public void CatalogAndFoldersComeFromTheIni()
        {
            Assert.Equal("DolphinTest", DolphinSettings.SQLInitialCatalog);
            Assert.Equal(StandIn.Working, DolphinSettings.WorkingFolder);
            // The Aquarium folder is expected as Working plus "\Aquarium\", with a trailing
            // backslash.
            Assert.Equal(StandIn.Working + "\\Aquarium\\", DolphinSettings.AQWorkingFolder);
        }

        [Fact]
        public void FormatResourceStringTurnsEscapesIntoCharacters()
        {
            Assert.Equal("a\nb\r\"c'd", DolphinSettings.FormatResourceString(@"a\nb\r\""c\'d"));
            // \t is not one of the handled escapes, so it stays as written, and a lone trailing
            // backslash also stays.
            Assert.Equal(@"a\tb", DolphinSettings.FormatResourceString(@"a\tb"));
            Assert.Equal(@"a\", DolphinSettings.FormatResourceString(@"a\"));
        }

        [Fact]
        public void FindTextLanguageKnowsOnlyEnglish()
        {
            Assert.Equal("English", DolphinSettings.FindTextLanguage("Class II"));
            Assert.Equal("", DolphinSettings.FindTextLanguage("Класс"));
        }

        [Fact]
        public void AddMissingMediaKeepsOneEntryPerName()
        {
            DolphinSettings.AddMissingMedia("b.daq");
            DolphinSettings.AddMissingMedia("b.daq");
            // MissingMedia is static and may hold names from other tests, so this checks only that
            // exactly one item equals "b.daq" after two adds.
            Assert.Single(DolphinSettings.MissingMedia.ToArray(), "b.daq");
        }
    }
}
