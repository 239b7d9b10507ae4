/*
 * Tests how AquariumPresentationList, MoviesPresNoUI, DBPresentation and Presentation load,
 * filter, search and save presentation rows. Each test starts from emptied tables, writes rows
 * through Seed, then compares names in the order the library returns them. Writes made through the
 * library are checked by reloading or by counting rows in the tables.
 */
using System;
using System.Collections.Generic;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class PresentationTests
    {
        /// <summary>
        /// Seed.Reset leaves AquariumCaptions alone, so the constructor empties it as well.
        /// </summary>
        public PresentationTests()
        {
            Seed.Reset();
            Db.Clear("AquariumCaptions");
        }

        static string[] Load(AquariumPresentationList list)
        {
            Assert.True(list.Load());
            return Seed.Names(list.Presentations);
        }

        static string[] Movies(string diagFilter, string treatFilter, string search = "")
        {
            MoviesPresNoUI movies = new MoviesPresNoUI { DiagFilter = diagFilter, TreatFilter = treatFilter, Search = search };
            // True is passed only when a search text is given.
            movies.Load(search != "");
            return Seed.Names(movies);
        }

        [Fact]
        public void LoadLeavesOutHiddenAndPatientImagesButFindsThemById()
        {
            string shown = Seed.Pres("Alpha");
            string hidden = Seed.Pres("Hidden");
            Seed.SetPres(hidden, "presHidden = 1");
            Seed.SetPres(Seed.Pres("Image"), "presDolphinImage = 1");
            string diag = Seed.Diag("Crowding");
            string treat = Seed.Treat("Braces");
            foreach (string pres in new[] { shown, hidden })
            {
                Seed.DiagPres(diag, pres);
                Seed.TreatPres(treat, pres);
            }

            // Hidden and presDolphinImage rows are left out of the plain load and out of both link
            // filters, although Hidden shares Alpha's diagnosis and treatment.
            Assert.Equal(new[] { "Alpha" }, Load(new AquariumPresentationList()));
            Assert.Equal(new[] { "Alpha" }, Load(new AquariumPresentationList { DiagnosisID = diag }));
            Assert.Equal(new[] { "Alpha" }, Load(new AquariumPresentationList { TreatmentID = treat }));
            // A lookup by PresentationID still returns the hidden row.
            Assert.Equal(new[] { "Hidden" }, Load(new AquariumPresentationList { PresentationID = hidden }));
        }

        [Fact]
        public void DiagnosisAndTreatmentFiltersCombine()
        {
            string crowding = Seed.Diag("Crowding");
            string spacing = Seed.Diag("Spacing");
            string braces = Seed.Treat("Braces");
            string onlyDiag = Seed.Pres("A only diagnosis");
            string both = Seed.Pres("B both");
            string onlyTreat = Seed.Pres("C only treatment");
            string other = Seed.Pres("D other diagnosis");
            Seed.DiagPres(crowding, onlyDiag);
            Seed.DiagPres(crowding, both);
            Seed.TreatPres(braces, both);
            Seed.TreatPres(braces, onlyTreat);
            Seed.DiagPres(spacing, other);
            Seed.TreatPres(braces, other);

            Assert.Equal(new[] { "A only diagnosis", "B both", "C only treatment", "D other diagnosis" }, Movies("All", "All"));
            // An empty treatment filter means no treatment at all; "B both" has one, so only "A
            // only diagnosis" remains.
            Assert.Equal(new[] { "A only diagnosis" }, Movies("Crowding", ""));
            // "All" accepts any treatment, or none.
            Assert.Equal(new[] { "A only diagnosis", "B both" }, Movies("Crowding", "All"));
            Assert.Equal(new[] { "B both" }, Movies("Crowding", "Braces"));
            // D's different diagnosis does not matter when the diagnosis filter is "All".
            Assert.Equal(new[] { "B both", "C only treatment", "D other diagnosis" }, Movies("All", "Braces"));
        }

        [Fact]
        public void SearchLooksAtTextAndLinkedNamesAndLeavesOutTheLongerNumeral()
        {
            Seed.Pres("Class II elastics");
            Seed.Pres("Class III appliance");
            Seed.Pres("Retainer", "worn for class ii");
            Seed.DiagPres(Seed.Diag("Class II div 1"), Seed.Pres("Headgear"));
            Seed.TreatPres(Seed.Treat("Palatal expansion"), Seed.Pres("Expander"));
            Seed.SetPres(Seed.Pres("Class II hidden"), "presHidden = 1");

            // "class ii" matches a description, a lower-case keyword and a linked diagnosis name.
            // It does not match "Class III", whose numeral is longer, or the hidden row.
            Assert.Equal(new[] { "Class II elastics", "Headgear", "Retainer" }, Movies("All", "All", "class ii"));
            // "palatal" occurs only in the linked treatment's name.
            Assert.Equal(new[] { "Expander" }, Movies("All", "All", "palatal"));
        }

        [Fact]
        public void StoredPlaylistListsItsItemsWithTheirOverrides()
        {
            string alpha = Seed.Pres("Alpha", "alpha words");
            string beta = Seed.Pres("Beta");
            Seed.SetPres(alpha, "presEditStart = 100, presEditEnd = 200");
            string playlist = Seed.Playlist("Visit");
            string custom = Seed.Item(playlist, alpha, 1, "Custom alpha", "custom words");
            Seed.Item(playlist, beta, 0);
            // Alpha is listed twice: the item at index 1 has its own label and keywords, and the
            // item at index 2 passes null for both.
            Seed.Item(playlist, alpha, 2);
            string lang = Guid.NewGuid().ToString();
            // Only the custom item gets edit bounds and a language; Seed.Item writes -1 for both
            // bounds of the others.
            Db.Exec("UPDATE AquariumPlaylistItems SET plitemEditStart = 5000, plitemEditEnd = 9000, langID = '" + lang + "' WHERE plitemID = '" + custom + "'");

            AquariumPresentationList list = new AquariumPresentationList { PlaylistID = playlist };
            // Items follow plitemIndex, so Beta at 0 comes before the two alpha items.
            Assert.Equal(new[] { "Beta", "Alpha", "Alpha" }, Load(list));
            Presentation first = list.Presentations[1], second = list.Presentations[2];
            Assert.Equal("Custom alpha", first.ShortLabel);
            Assert.Equal("custom words", first.InternalPlaylistItem.Keywords);
            Assert.Equal("Alpha", second.ShortLabel);
            // An item with no label or keywords of its own falls back to the presentation's.
            Assert.Equal("alpha words", second.InternalPlaylistItem.Keywords);
            // Both rows share one presentation, so BindID is what tells them apart.
            Assert.NotEqual(first.BindID, second.BindID);

            Assert.Equal(5000, first.EditStart);
            Assert.Equal(9000, first.EditEnd);
            Assert.Equal(lang, first.LangID);
            // The item's -1 bounds give way to the presentation's 100 and 200, and a null language
            // reads as "".
            Assert.Equal(100, second.EditStart);
            Assert.Equal(200, second.EditEnd);
            Assert.Equal("", second.LangID);
        }

        [Fact]
        public void LoadsByFilenameInternalNameAndInternalMedia()
        {
            string intro = Seed.Pres("Intro");
            // Intro becomes internal with a .daq movie name; Own and the hidden Old own share one
            // file name.
            Seed.SetPres(intro, "presExternal = 0, presMovieFile = 'intro.daq'");
            string own = Seed.Pres("Own");
            Seed.SetPres(own, "presMovieFile = 'own.mp4'");
            Seed.SetPres(Seed.Pres("Old own"), "presMovieFile = 'own.mp4', presHidden = 1");
            Seed.SetPres(intro, "presHasCaption = 1");
            Seed.DiagPres(Seed.Diag("Crowding"), intro);

            AquariumPresentationList list = new AquariumPresentationList();
            Assert.True(list.LoadByFilename("own.mp4"));
            // Old own has the same file name but is hidden, so only Own is listed.
            Assert.Equal(new[] { "Own" }, Seed.Names(list.Presentations));
            Assert.True(list.LoadByInternalName("Own"));
            // Own is external, so the internal name lookup succeeds but finds nothing.
            Assert.Empty(list.Presentations);
            Assert.True(list.LoadInternalMedia());
            Assert.Equal(new[] { "Intro" }, Seed.Names(list.Presentations));
            AquariumPresentationList filtered = new AquariumPresentationList { ShowHidden = true, DiagnosisFilter = "Crowding" };
            Assert.True(filtered.LoadInternalMedia());
            Assert.Equal(new[] { "Intro" }, Seed.Names(filtered.Presentations));

            DBPresentation byName = new DBPresentation { Name = "Intro" };
            Assert.True(byName.LoadByInternalName());
            Assert.Equal(intro, byName.ID);
            Presentation byFile = new Presentation();
            Assert.True(byFile.LoadByFilename("own.mp4"));
            Assert.Equal(own, byFile.ID);
            Presentation byID = new Presentation();
            Assert.True(byID.Load(new Guid(intro)));
            Assert.Equal("Intro", byID.Name);
            Assert.True(byID.HasCaption);
            // Seed.Pres stamps presDateAdded with GETDATE(), so the loaded date is set.
            Assert.NotEqual(DateTime.MinValue, byID.DateAdded);
            Assert.False(new Presentation().Load(Guid.NewGuid()));
        }

        [Fact]
        public void InsertUpdateAndDeleteKeepDescriptionsAndPlaylistsWhole()
        {
            AquariumPresentationList list = new AquariumPresentationList();
            DBPresentation intro = new DBPresentation { Name = "Intro", Keywords = "start" };
            Assert.True(list.Insert(intro));
            DBPresentation again = new DBPresentation { Name = "Intro" };
            Assert.False(list.Insert(again));
            // A second insert with a used name is refused, but it fills in the existing row's ID.
            Assert.Equal(intro.ID, again.ID);
            Assert.True(list.Insert(new DBPresentation { Name = "Outro" }));

            list.Load();
            // After Load, index 1 is Outro; renaming it to the existing name "Intro" is refused.
            DBPresentation renamed = new DBPresentation(list.Presentations[1].InternalPresentation) { Name = "Intro" };
            Assert.False(list.Update(1, renamed));
            renamed.Name = "Closing";
            Assert.True(list.Update(1, renamed));
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumPresentation WHERE presDescription = 'Closing'"));

            string item = Seed.Item(Seed.Playlist("Visit"), intro.ID, 0);
            // Intro is in a playlist item, so deleting it is refused until that item is removed.
            Assert.False(list.Delete(0));
            Db.Exec("DELETE FROM AquariumPlaylistItems WHERE plitemID = '" + item + "'");
            Assert.True(list.Delete(0));
            // Deleting Intro dropped it from the list, so the renamed row is now at index 0; this
            // time it is deleted by ID.
            Assert.True(list.Delete(list.Presentations[0].ID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumPresentation"));
        }

        [Fact]
        public void DeleteCloseCaptionsRemovesThePresentationsCaptions()
        {
            string pres = Seed.Pres("Captioned");
            Db.Exec("INSERT INTO AquariumCaptions (captID, presID, captName, captStatus) VALUES (NEWID(), '" + pres + "', 'Hello', 1)");
            Presentation p = new Presentation();
            p.Load(new Guid(pres));
            Assert.True(p.DeleteCloseCaptions());
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumCaptions"));
        }

        [Fact]
        public void FixPathsKeepsOnlyFileNames()
        {
            string pres = Seed.Pres("Pathed");
            // In SQL these are c:\media\m.mp4 and c:\media\m.jpg, and Seed.Item adds the playlist
            // filename a\b\m.mp4.
            Seed.SetPres(pres, "presMovieFile = 'c:\\media\\m.mp4', presThumbFile = 'c:\\media\\m.jpg'");
            Seed.Item(Seed.Playlist("Visit"), pres, 0);

            Assert.True(AquariumPresentationList.FixPaths());
            Assert.Equal("m.mp4", Db.Scalar("SELECT presMovieFile FROM AquariumPresentation"));
            Assert.Equal("m.jpg", Db.Scalar("SELECT presThumbFile FROM AquariumPresentation"));
            Assert.Equal("m.mp4", Db.Scalar("SELECT plitemFilename FROM AquariumPlaylistItems"));
            // Every path is already bare, so a second run changes nothing and returns false.
            Assert.False(AquariumPresentationList.FixPaths());
        }

        [Fact]
        public void SavesGoToThePresentationItsPlaylistItemAndEveryPlaylist()
        {
            Presentation p = new Presentation { Name = "Retainer", Keywords = "wear", IsExternal = true };
            Assert.True(p.AddToDB());
            string playlist = Seed.Playlist("Visit");
            string item = Seed.Item(playlist, p.ID, 0, "Retainer", "wear");
            Seed.Item(playlist, p.ID, 1, "Retainer", "wear");

            Presentation fromItem = new Presentation();
            // Loaded through the item at index 0, so ShortLabel saves to that item and Keywords to
            // the presentation row.
            Assert.True(fromItem.LoadByPlaylistItem(new Guid(item)));
            fromItem.ShortLabel = "Night retainer";
            fromItem.Keywords = "nightly";
            Assert.True(fromItem.SaveToDB());
            Assert.Equal("Night retainer", Db.Scalar("SELECT plitemDescription FROM AquariumPlaylistItems WHERE plitemID = '" + item + "'"));
            Assert.Equal("nightly", Db.Scalar("SELECT presKeywords FROM AquariumPresentation"));

            p.Name = "Clear retainer";
            Assert.True(p.SaveGloballyToDB());
            // The new name reaches both items, and both still hold the keywords 'wear'.
            Assert.Equal(2, Db.Scalar("SELECT COUNT(*) FROM AquariumPlaylistItems WHERE plitemDescription = 'Clear retainer' AND plitemKeywords = 'wear'"));
        }

        [Fact]
        public void OnlyExternalPresentationsOutsidePlaylistsAreRemoved()
        {
            string inPlaylist = Seed.Pres("Listed");
            Seed.Item(Seed.Playlist("Visit"), inPlaylist, 0);
            string internalPres = Seed.Pres("Internal");
            Seed.SetPres(internalPres, "presExternal = 0");
            string free = Seed.Pres("Free");

            foreach (string id in new[] { inPlaylist, internalPres, free })
            {
                Presentation p = new Presentation();
                p.Load(new Guid(id));
                // Only Free, which is external and outside every playlist, can be removed; Listed
                // and Internal return false and stay.
                Assert.Equal(id == free, p.RemoveFromDB());
            }
            Assert.Equal(2, Db.Scalar("SELECT COUNT(*) FROM AquariumPresentation"));
        }

        [Fact]
        public void LinksAreSetOnlyOnExternalPresentations()
        {
            Diagnosis diag = new Diagnosis(Seed.Diag("Crowding"), "Crowding", true);
            Treatment treat = new Treatment(Seed.Treat("Braces"), "Braces", true);
            Presentation external = new Presentation();
            external.Load(new Guid(Seed.Pres("External")));
            external.Diagnoses = new List<Diagnosis> { diag };
            external.Treatments = new List<Treatment> { treat };
            // Read back, each link list starts with "All" ahead of the linked name.
            Assert.Equal(new[] { "All", "Crowding" }, Seed.Names(external.Diagnoses));
            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(external.Treatments));

            string internalID = Seed.Pres("Internal");
            Seed.SetPres(internalID, "presExternal = 0");
            Presentation internalPres = new Presentation();
            internalPres.Load(new Guid(internalID));
            internalPres.Diagnoses = new List<Diagnosis> { diag };
            // On an internal presentation the assignment is ignored, so the link table keeps only
            // the external presentation's row.
            Assert.Empty(internalPres.Diagnoses);
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumDiagPresentation"));
        }
    }
}
