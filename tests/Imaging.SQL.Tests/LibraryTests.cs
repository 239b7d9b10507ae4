/*
 * Tests dbAquariumPlaylists: which presentations each built-in library selects, and how diagnosis
 * and treatment lists follow a chosen library. It also covers playlist loading, editing and
 * counting, the static default library, and patient shares. The constructor resets the seeded data
 * and clears Employees and Patients before each test. Dispose clears the static
 * Presentation.PatientGUID, which some tests set to bring in the shared-media library.
 * Presentations are created through Seed.Pres and flagged with raw column assignments, so the
 * expectations depend on the flags set here.
 */
using System;
using System.Linq;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class LibraryTests : IDisposable
    {
        public LibraryTests()
        {
            Seed.Reset();
            Db.Clear("Employees", "Patients");
        }

        public void Dispose()
        {
            Presentation.PatientGUID = Guid.Empty;
        }

        /// <summary>
        /// Loads a library or playlist by name through PlaylistID, requires Load to return true and
        /// returns the presentation names, which the expected arrays show sorted by name.
        /// </summary>
        static string[] Library(string name, bool surgeryOnly = false)
        {
            AquariumPresentationList list = new AquariumPresentationList { PlaylistID = name, IsSurgeryOnly = surgeryOnly };
            Assert.True(list.Load());
            return Seed.Names(list.Presentations);
        }

        /// <summary>
        /// Maps a built-in library index to its name; past the built-ins, for example at 12, the
        /// name is empty.
        /// </summary>
        static string Lib(int index)
        {
            return dbAquariumPlaylists.GetLibraryName(index);
        }

        /// <summary>
        /// Creates a presentation and marks it internal. The flags argument is extra SET text that
        /// starts with a comma and is appended after presExternal = 0.
        /// </summary>
        static string Internal(string name, string flags = "")
        {
            string id = Seed.Pres(name);
            Seed.SetPres(id, "presExternal = 0" + flags);
            return id;
        }

        [Fact]
        public void EachBuiltInLibrarySelectsItsPresentations()
        {
            Internal("Internal");
            Internal("Ortho", ", presOrthoOnly = 1");
            string surgery = Internal("Surgery", ", presSurgeryOnly = 1");
            Internal("Pedo", ", presPedoOnly = 1");
            Internal("Old", ", presDateAdded = '2020-1-1 08:00:00'");
            Seed.SetPres(Seed.Pres("Maker"), "presManufacturer = 1");
            Seed.SetPres(Seed.Pres("Custom"), "presIsFavorite = 1");
            Seed.SetPres(Seed.Pres("Hidden"), "presHidden = 1, presIsFavorite = 1");
            Internal("Image", ", presDolphinImage = 1, presPedoOnly = 1");

            // Expected names for built-in indexes 0 to 9. Image appears only at index 6, with
            // every row, and Hidden only at 6 and 8. Old, with its 2020 added date, is missing at
            // index 9, where the other rows without the hidden or image flags remain.
            string[][] expected =
            {
                new[] { "Internal", "Old", "Ortho", "Pedo", "Surgery" },
                new[] { "Ortho" },
                new[] { "Surgery" },
                new[] { "Pedo" },
                new[] { "Maker" },
                new[] { "Custom" },
                new[] { "Custom", "Hidden", "Image", "Internal", "Maker", "Old", "Ortho", "Pedo", "Surgery" },
                new[] { "Custom" },
                new[] { "Hidden" },
                new[] { "Custom", "Internal", "Maker", "Ortho", "Pedo", "Surgery" }
            };
            for (int lib = 0; lib < expected.Length; lib++)
                Assert.Equal(expected[lib], Library(Lib(lib)));

            // Surgery-only keeps Surgery and the presentations not marked internal, and drops
            // every other internal one.
            Assert.Equal(new[] { "Custom", "Hidden", "Maker", "Surgery" }, Library("LIB_EVERYTHING", surgeryOnly: true));
            Assert.True(dbAquariumPlaylists.IsLibrary("LIB_HIDDEN"));
            Assert.False(dbAquariumPlaylists.IsLibrary(Guid.NewGuid().ToString()));
            // No library exists at index 12, so its name is empty.
            Assert.Equal("", Lib(12));
            string script;
            // A random GUID is not a library, so no script is produced.
            Assert.False(dbAquariumPlaylists.GetLibraryScript(Guid.NewGuid().ToString(), false, out script));
        }

        [Fact]
        public void DiagnosisAndTreatmentListsFollowTheLibraries()
        {
            string surgery = Internal("Surgery", ", presSurgeryOnly = 1");
            string maker = Seed.Pres("Maker");
            Seed.SetPres(maker, "presManufacturer = 1");
            string plain = Internal("Plain");
            string[] diags = { Seed.Diag("D surgery", order: 1), Seed.Diag("D maker", order: 2), Seed.Diag("D plain", order: 3) };
            string[] treats = { Seed.Treat("T surgery"), Seed.Treat("T maker"), Seed.Treat("T plain") };
            string[] pres = { surgery, maker, plain };
            for (int i = 0; i < 3; i++)
            {
                Seed.DiagPres(diags[i], pres[i]);
                Seed.TreatPres(treats[i], pres[i]);
            }
            // A DatabaseLog row with code AQPLAY that points at the surgery presentation is what
            // puts it into the recently played library, as the asserts below show.
            Db.Exec("INSERT INTO DatabaseLog (dlID, ltCode, dlDate, dlAmount, dlOldID) VALUES (NEWID(), 'AQPLAY', GETDATE(), 0, '" + surgery + "')");
            Guid patient = Guid.NewGuid();
            // Sharing the maker presentation with a patient and making that patient current gives
            // LIB_SHAREDMEDIA its one entry.
            PatientShares.AddPatientShare(maker, patient, 0);
            Presentation.PatientGUID = patient;

            // Each call builds and loads a fresh list, so one line can check a library together
            // with a surgery-only flag.
            Func<string, bool, string[]> diagnoses = (lib, surgeryOnly) =>
            {
                AquariumDiagnosisList list = new AquariumDiagnosisList { PlaylistID = lib, IsSurgeryOnly = surgeryOnly };
                list.Load();
                return Seed.Names(list.Diagnoses);
            };
            Func<string, bool, string[]> treatments = (lib, surgeryOnly) =>
            {
                AquariumTreatmentList list = new AquariumTreatmentList { PlaylistID = lib, IsSurgeryOnly = surgeryOnly };
                list.Load();
                return Seed.Names(list.Treatments);
            };

            Assert.Equal(new[] { "All", "D surgery", "D maker", "D plain" }, diagnoses("LIB_EVERYTHING", false));
            // Surgery-only drops only the plain entry, because the manufacturer's presentation
            // stays, as in the presentation library. Diagnoses keep their order values, and
            // treatments are sorted by name.
            Assert.Equal(new[] { "All", "D surgery", "D maker" }, diagnoses("LIB_EVERYTHING", true));
            Assert.Equal(new[] { "All", "D surgery" }, diagnoses(dbAquariumPlaylists.GetRecentlyPlayedLibraryName(), false));
            Assert.Equal(new[] { "All", "D maker" }, diagnoses("LIB_SHAREDMEDIA", false));
            Assert.Equal(new[] { "All", "T maker", "T plain", "T surgery" }, treatments("LIB_EVERYTHING", false));
            Assert.Equal(new[] { "All", "T maker", "T surgery" }, treatments("LIB_EVERYTHING", true));
            // The recently played library is reached both through GetRecentlyPlayedLibraryName and
            // by its literal name.
            Assert.Equal(new[] { "All", "T surgery" }, treatments("LIB_RECENTLYPLAYED", false));
            Assert.Equal(new[] { "All", "T maker" }, treatments("LIB_SHAREDMEDIA", false));
        }

        [Fact]
        public void PlaylistsLoadAfterTheBuiltInsInIndexOrAlphabeticalOrder()
        {
            Seed.Playlist("Zeta", 0);
            Seed.Playlist("Alpha", 1);
            // This playlist has its name and description only in the 1031 and 1040 columns.
            Db.Exec("INSERT INTO AquariumPlaylists (playlistID, playlistName1031, playlistDescription1040, playlistIndex) VALUES (NEWID(), N'Deutsch', N'Italiano', 2)");

            // Empty WHERE and order arguments list the built-in libraries first and then the
            // playlists by playlistIndex. GetLibraryCount is 11 here, so the playlists sit at rows
            // 11 to 13.
            dbAquariumPlaylists playlists = new dbAquariumPlaylists("", "");
            Assert.Equal(dbAquariumPlaylists.GetLibraryCount() + 3, playlists.Rows.Count);
            Assert.Equal("LIB_ALLDOLPHINMEDIA", playlists.Rows[0].Name);
            Assert.True(playlists.Rows[0].IsLibrary);
            Assert.Equal(new[] { "Zeta", "Alpha", "Deutsch" }, playlists.Rows.Skip(11).Select(p => p.Name).ToArray());
            // With no plain description, the row's Description comes from the language column.
            Assert.Equal("Italiano", playlists.Rows[13].Description);

            try
            {
                DolphinSettings.AQAlphabetizePlaylists = true;
                // With this WHERE only the three playlists are listed, and the alphabetize setting
                // sorts them by name instead of by index.
                playlists.Load("WHERE playlistIndex >= 0", "");
                Assert.Equal(new[] { "Deutsch", "Alpha", "Zeta" }, playlists.Rows.Select(p => p.Name).ToArray());
            }
            finally
            {
                // Restores the static setting so later tests get index order.
                DolphinSettings.AQAlphabetizePlaylists = false;
            }
        }

        [Fact]
        public void PlaylistsAreInsertedUpdatedAndDeleted()
        {
            dbAquariumPlaylists playlists = new dbAquariumPlaylists("WHERE playlistIndex >= 0", "");
            // Blank and duplicate names are rejected; Review, with a new name, is accepted.
            Assert.False(playlists.Insert(new dbAquariumPlaylist("", "", "", 0, false, false)));
            Assert.True(playlists.Insert(new dbAquariumPlaylist("", "Visit", "first", 0, false, false)));
            Assert.False(playlists.Insert(new dbAquariumPlaylist("", "Visit", "again", 1, false, false)));
            Assert.True(playlists.Insert(new dbAquariumPlaylist("", "Review", "", 1, false, false)));

            // Update rejects taking another row's name but accepts a row keeping its own name.
            Assert.False(playlists.Update(1, new dbAquariumPlaylist("", "Visit", "", 1, false, false)));
            Assert.True(playlists.Update(0, new dbAquariumPlaylist("", "Visit", "changed", 0, true, false)));
            Assert.Equal("changed", Db.Scalar("SELECT playlistDescription FROM AquariumPlaylists WHERE playlistName = 'Visit'"));

            string german = Guid.NewGuid().ToString();
            Db.Exec("INSERT INTO AquariumPlaylists (playlistID, playlistName1031, playlistIndex) VALUES ('" + german + "', N'Besuch', 2)");
            playlists.Load("WHERE playlistIndex >= 0", "");
            Assert.True(playlists.Update(2, new dbAquariumPlaylist("", "Checkup", "", 2, false, false)));
            // Renaming a row whose name existed only in the language column writes playlistName
            // and sets playlistName1031 to NULL.
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT playlistName1031 FROM AquariumPlaylists WHERE playlistID = '" + german + "'"));
            Assert.Equal("Checkup", Db.Scalar("SELECT playlistName FROM AquariumPlaylists WHERE playlistID = '" + german + "'"));

            Seed.Item(german, Seed.Pres("Brackets"), 0);
            // Deleting a playlist by ID also removes its items.
            Assert.True(playlists.Delete(german));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumPlaylistItems"));
            Assert.True(playlists.Delete(0));
            // Deleting by index removes one of the two remaining playlists and leaves one.
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumPlaylists"));
        }

        [Fact]
        public void SettingTheDefaultLibraryAgainClearsIt()
        {
            // -1 means that no default is set. Setting the index that is already the default
            // toggles it back to -1, while a different index replaces it.
            Assert.Equal(-1, dbAquariumPlaylists.DefaultLibraryIndex);
            dbAquariumPlaylists.DefaultLibraryIndex = 3;
            Assert.Equal(3, dbAquariumPlaylists.DefaultLibraryIndex);
            dbAquariumPlaylists.DefaultLibraryIndex = 7;
            Assert.Equal(7, dbAquariumPlaylists.DefaultLibraryIndex);
            dbAquariumPlaylists.DefaultLibraryIndex = 7;
            Assert.Equal(-1, dbAquariumPlaylists.DefaultLibraryIndex);
        }

        [Fact]
        public void CountsOfLibrariesAndTheirItems()
        {
            Seed.SetPres(Seed.Pres("Hidden"), "presHidden = 1, presIsFavorite = 1");
            Internal("Image", ", presDolphinImage = 1, presPedoOnly = 1");
            string playlist = Seed.Playlist("Visit");
            Seed.Item(playlist, Seed.Pres("Brackets"), 0);
            Seed.Item(playlist, Seed.Pres("Elastics"), 1);

            // Counts are formatted with a leading space and parentheses. The one hidden row counts
            // for LIB_HIDDEN, and the Visit playlist, given its ID, counts its two items.
            Assert.Equal(" (1)", dbAquariumPlaylists.GetLibraryItemsCount("LIB_HIDDEN", "", true));
            Assert.Equal(" (2)", dbAquariumPlaylists.GetLibraryItemsCount("Visit", playlist, false));
            Assert.Equal(11, dbAquariumPlaylists.GetLibraryCount());
            Presentation.PatientGUID = Guid.NewGuid();
            // Setting a current patient adds the shared-media library, so the count goes from 11
            // to 12, and GetPatientSharesIndex points at it.
            Assert.Equal(12, dbAquariumPlaylists.GetLibraryCount());
            Assert.Equal("LIB_SHAREDMEDIA", dbAquariumPlaylists.GetLibraryName(dbAquariumPlaylists.GetPatientSharesIndex()));
        }

        [Fact]
        public void PatientSharesAreAddedOncePerPairAndListedAsSharedMedia()
        {
            string first = Seed.Pres("First");
            string second = Seed.Pres("Second");
            Guid patient = Guid.NewGuid();
            // Both the string and the Guid overloads add a share. The repeat for the same
            // presentation and patient adds no row, while the same presentation for another
            // patient does, which gives three rows.
            Assert.True(PatientShares.AddPatientShare(first, patient.ToString(), 5));
            Assert.True(PatientShares.AddPatientShare(second, patient, -1));
            PatientShares.AddPatientShare(first, patient, 2);
            PatientShares.AddPatientShare(first, Guid.NewGuid(), -1);

            PatientShares shares = new PatientShares();
            Assert.Equal(3, shares.Count);
            // The indexer is keyed by share index rather than position: shares[5] exists with only
            // three rows, and the share added with -1 is found at 1.
            Assert.Equal(new Guid(first), shares[5].PresentationID);
            Assert.Equal(new Guid(second), shares[1].PresentationID);

            Presentation.PatientGUID = patient;
            // Shared media for the current patient is ordered by share index, 1 then 5, rather
            // than by name.
            Assert.Equal(new[] { "Second", "First" }, Library("LIB_SHAREDMEDIA"));
        }
    }
}
