/*
 * Tests the caption and language storage classes against the database reached through Db. Each
 * test starts from cleared AquariumCaptions and AquariumLanguages tables and works through the
 * list, single-row and collection APIs. It then reads the rows back with Db.Scalar to check names,
 * counts and the status column. In that column, 1 marks an active row and 0 a hidden one.
 */
using System;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    /// <summary>
    /// xUnit runs test classes that share this collection one at a time. This matters because every
    /// test clears the same shared tables.
    /// </summary>
    [Collection("Dolphin")]
    public class CaptionLanguageTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own presentation id and
        /// freshly cleared tables.
        /// </summary>
        readonly string _pres = Guid.NewGuid().ToString();

        public CaptionLanguageTests()
        {
            Db.Clear("AquariumCaptions", "AquariumLanguages");
        }

        /// <summary>
        /// Picks the column prefix from the table. For example, ("AquariumLanguages", x) queries
        /// "SELECT langStatus FROM AquariumLanguages WHERE langID = 'x'".
        /// </summary>
        object Status(string table, string id)
        {
            string prefix = table == "AquariumCaptions" ? "capt" : "lang";
            return Db.Scalar("SELECT " + prefix + "Status FROM " + table + " WHERE " + prefix + "ID = '" + id + "'");
        }

        [Fact]
        public void CaptionListInsertsOncePerPresentationAndHidesOnDelete()
        {
            AquariumCaptionList list = new AquariumCaptionList();
            Caption intro = new Caption("", _pres, "Intro", "00:00:05", "", 1);
            Assert.True(list.Insert(intro));
            Assert.True(list.Insert(new Caption("", _pres, "Second", "00:00:01", "", 1)));
            // The same name is accepted under a different presentation, but an empty name is
            // rejected.
            Assert.True(list.Insert(new Caption("", Guid.NewGuid().ToString(), "Intro", "00:00:01", "", 1)));
            Assert.False(list.Insert(new Caption("", _pres, "", "00:00:09", "", 1)));

            Caption again = new Caption("", _pres, "Intro", "00:00:07", "", 1);
            // A name already used in this presentation is refused, and the new object is given the
            // existing row's ID.
            Assert.False(list.Insert(again));
            Assert.Equal(intro.ID, again.ID);

            list.Load("WHERE presID = '" + _pres + "'", "", false);
            // "Second" (00:00:01) loads before "Intro" (00:00:05), so the order follows start time
            // rather than insertion.
            Assert.Equal(new[] { "Second", "Intro" }, new[] { list.Captions[0].Name, list.Captions[1].Name });
            Assert.True(list.Update(1, new Caption(intro.ID, _pres, "Opening", "00:00:06", "", 1)));
            // Deleting by index hides the row, leaving status 0, instead of removing it.
            Assert.True(list.Delete(1));
            Assert.Equal((byte)0, Status("AquariumCaptions", intro.ID));
            // The only active rows are Second under _pres and Intro under the other presentation.
            // That gives 1 for _pres without hidden rows, 2 with them, and 2 for the empty
            // presentation id.
            Assert.Equal(1, list.GetCaptionCount(_pres, false));
            Assert.Equal(2, list.GetCaptionCount(_pres, true));
            Assert.Equal(2, list.GetCaptionCount("", false));

            // The true flag brings the hidden caption back into the list, showing the update made
            // before it was hidden.
            list.Load("WHERE presID = '" + _pres + "'", "", true);
            Assert.Equal("Opening", list.Captions[1].Name);
            Assert.Equal("00:00:06", list.Captions[1].StartTime);

            // Inserting a name that matches a hidden caption returns false but sets that row
            // active again.
            Assert.False(list.Insert(new Caption("", _pres, "Opening", "00:00:06", "", 1)));
            Assert.Equal((byte)1, Status("AquariumCaptions", intro.ID));
            Assert.True(list.Delete(intro.ID));
            Assert.Equal((byte)0, Status("AquariumCaptions", intro.ID));
        }

        [Fact]
        public void CaptionRowsLoadSaveHideReactivateAndDelete()
        {
            Caption caption = new Caption("", _pres, "Intro", "00:00:05", "", 1);
            Assert.True(caption.AddToDB());
            Caption loaded = new Caption();
            Assert.True(loaded.Load(caption.ID));
            loaded.Name = "Welcome";
            Assert.True(loaded.SaveToDB());
            Assert.Equal("Welcome", Db.Scalar("SELECT captName FROM AquariumCaptions"));

            Assert.True(loaded.RemoveFromDB());
            // A hidden caption can no longer be loaded by its ID.
            Assert.False(new Caption().Load(caption.ID));
            Assert.True(loaded.Reactivate());
            Assert.Equal((byte)1, Status("AquariumCaptions", caption.ID));
            // DeleteFromDB removes the row outright, unlike RemoveFromDB.
            Assert.True(loaded.DeleteFromDB());
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumCaptions"));
        }

        [Fact]
        public void CaptionsCollectionAddsRemovesAndDeletes()
        {
            Assert.False(Captions.AreCaptionsPresent(_pres));
            Captions captions = new Captions(_pres, false);
            Assert.True(captions.AddCaption(_pres, "Intro", "00:00:05"));
            Assert.True(captions.AddCaption(_pres, "Early", "00:00:01"));
            // Duplicate names are matched without regard to case.
            Assert.False(captions.AddCaption(_pres, "intro", "00:00:09"));
            Assert.Equal("Early", captions[0].Name);
            Assert.True(Captions.AreCaptionsPresent(_pres));

            Assert.True(captions.RemoveCaption(_pres, "Early"));
            // The collection built with false holds only active captions. The one built without
            // the flag also counts the hidden "Early".
            Assert.Single(captions);
            Captions all = new Captions(_pres);
            Assert.Equal(2, all.Count);
            Assert.True(all.AddCaption(_pres, "Early", "00:00:01"));
            // Adding a hidden caption's name again reactivates the existing row.
            Assert.Equal((byte)1, Status("AquariumCaptions", all["Early"].ID));
            Assert.True(all.RemoveCaption(_pres, "Early"));
            Assert.True(all.AddCaption(_pres, "Early", "00:00:01"));

            Assert.True(all.DeleteCaption(all["Intro"]));
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumCaptions"));
        }

        [Fact]
        public void LanguageListKeysNamesDefaultsAndHiding()
        {
            AquariumLanguageList list = new AquariumLanguageList();
            Language english = new Language("", "English", "", true, 1);
            Assert.True(list.Insert(english));
            Language spanish = new Language("", "Spanish", "", false, 1);
            Assert.True(list.Insert(spanish));
            // Keys are assigned in insert order as three-digit strings.
            Assert.Equal("000", english.Key);
            Assert.Equal("001", spanish.Key);
            Assert.False(list.Insert(new Language("", "", "", false, 1)));

            string german = Guid.NewGuid().ToString();
            // This row has its name only in langName1031, yet the list below shows "Deutsch" as
            // its Name.
            Db.Exec("INSERT INTO AquariumLanguages (langID, langName1031, langKey, langDefault, langStatus) VALUES ('" + german + "', N'Deutsch', '002', 0, 1)");
            list.Load("", "");
            Assert.Equal(new[] { "English", "Spanish", "Deutsch" }, new[] { list.Languages[0].Name, list.Languages[1].Name, list.Languages[2].Name });
            Assert.True(list.Languages[0].IsDefault);

            // Renaming Spanish to the name English already holds is refused.
            Assert.False(list.Update(1, new Language(spanish.ID, "English", "001", false, 1)));
            Assert.True(list.Update(2, new Language(german, "German", "002", false, 1)));
            // After German is renamed through Update, langName1031 is expected to be null.
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT langName1031 FROM AquariumLanguages WHERE langID = '" + german + "'"));
            Assert.True(list.UpdateDefault(2, new Language(german, "German", "002", true, 1)));
            Assert.Equal((byte)1, Db.Scalar("SELECT langDefault FROM AquariumLanguages WHERE langID = '" + german + "'"));

            // Deleting index 0 (English, the default) fails, and deleting by ID leaves its status
            // at 1.
            Assert.False(list.Delete(0));
            list.Delete(english.ID);
            Assert.Equal((byte)1, Status("AquariumLanguages", english.ID));
            Assert.True(list.Delete(1));
            Assert.Equal((byte)0, Status("AquariumLanguages", spanish.ID));
            // Three rows remain, with Spanish hidden. The test expects 3, 2 and 0 for these flag
            // pairs.
            Assert.Equal(3, list.GetLanguageCount(true, true));
            Assert.Equal(2, list.GetLanguageCount(true, false));
            Assert.Equal(0, list.GetLanguageCount(false, false));

            // Re-inserting the hidden Spanish returns false and reactivates it.
            Assert.False(list.Insert(new Language("", "Spanish", "", false, 1)));
            Assert.Equal((byte)1, Status("AquariumLanguages", spanish.ID));
        }

        [Fact]
        public void LanguageRowsAndCollection()
        {
            Assert.False(Languages.AreLanguagesPresent());
            Language english = new Language("", "English", "", true, 1);
            Assert.True(english.AddToDB());
            // The default language cannot be removed.
            Assert.False(english.RemoveFromDB());

            Languages languages = new Languages(false);
            Assert.True(languages.AddLanguage("French"));
            Assert.False(languages.AddLanguage("french"));
            Assert.True(Languages.AreLanguagesPresent());

            Language french = new Language();
            Assert.True(french.Load(languages["French"].ID));
            french.Name = "Français";
            Assert.True(french.SaveToDB());
            french.IsDefault = true;
            Assert.True(french.SaveDefaultToDB());
            // Saving French as default leaves English's flag set, so two rows are marked default.
            Assert.Equal(2, Db.Scalar("SELECT COUNT(*) FROM AquariumLanguages WHERE langDefault = 1"));
            french.IsDefault = false;
            // French is removable only after its IsDefault flag is cleared.
            Assert.True(french.RemoveFromDB());
            Assert.True(french.Reactivate());
            Assert.Equal((byte)1, Status("AquariumLanguages", french.ID));

            Languages all = new Languages(true);
            Assert.True(all.RemoveLanguage("Français"));
            Assert.True(all.AddLanguage("Français"));
            Assert.True(new Languages(false).RemoveLanguage("Français"));
            Assert.False(Languages.AreLanguagesPresent());
        }
    }
}
