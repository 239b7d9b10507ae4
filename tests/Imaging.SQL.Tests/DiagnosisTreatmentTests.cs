/*
 * Tests the diagnosis and treatment lists: loading with their leading "All" entry, filtering by
 * ID, presentation, playlist, search text and locale, and inserting, updating and deleting rows.
 * Each test builds its own diagnoses, treatments, presentations and links with Seed helpers, then
 * compares the names that Seed.Names returns in list order. The expected arrays show the ordering:
 * diagnoses follow the order given to Seed.Diag, and treatments are sorted by name.
 */
using System;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class DiagnosisTreatmentTests
    {
        public DiagnosisTreatmentTests()
        {
            // Runs before every test, so each test sees only the rows it seeds.
            Seed.Reset();
        }

        [Fact]
        public void DiagnosesLoadAllFirstThenByIdAndByPresentation()
        {
            string one = Seed.Diag("Class I", order: 1);
            string two = Seed.Diag("Class II", order: 2);
            string pres = Seed.Pres("Brackets");
            Seed.DiagPres(two, pres);

            AquariumDiagnosisList list = new AquariumDiagnosisList();
            list.Load();
            // The first entry is an "All" item with an empty ID, and the real rows follow in their
            // order values 1 and 2.
            Assert.Equal(new[] { "All", "Class I", "Class II" }, Seed.Names(list.Diagnoses));
            Assert.Equal("", list.Diagnoses[0].ID);

            list = new AquariumDiagnosisList { DiagnosisID = one };
            list.Load();
            // DiagnosisID narrows the list to that one diagnosis, still behind "All".
            Assert.Equal(new[] { "All", "Class I" }, Seed.Names(list.Diagnoses));

            list = new AquariumDiagnosisList { PresentationID = pres };
            list.Load();
            // PresentationID keeps only the diagnoses linked to that presentation through
            // DiagPres, which here is Class II.
            Assert.Equal(new[] { "All", "Class II" }, Seed.Names(list.Diagnoses));

            list = new AquariumDiagnosisList { DiagnosisID = Guid.NewGuid().ToString() };
            list.Load();
            // An unknown ID gives a completely empty list, without even "All", so callers cannot
            // assume that index 0 exists.
            Assert.Empty(list.Diagnoses);
        }

        [Fact]
        public void DiagnosisSearchFindsNamesTreatmentsAndPresentations()
        {
            Seed.Diag("Class II", order: 1);
            Seed.Diag("Class III", order: 2);
            string open = Seed.Diag("Open bite", order: 3);
            Seed.DiagTreat(open, Seed.Treat("Crossbite elastics"));
            string narrow = Seed.Diag("Narrow arch", order: 4);
            Seed.DiagPres(narrow, Seed.Pres("Expander", "palate"));

            // Search is case-insensitive. "class ii" returns Class II but not Class III, so a
            // numeral does not match a longer numeral that starts with it, while "class" matches
            // both.
            Assert.Equal(new[] { "All", "Class II" }, Seed.Names(new MoviesDiag { Search = "class ii" }));
            Assert.Equal(new[] { "All", "Class II", "Class III" }, Seed.Names(new MoviesDiag { Search = "class" }));
            // "crossbite" finds Open bite through its linked treatment, and "palate" finds Narrow
            // arch through the extra text given to its linked presentation.
            Assert.Equal(new[] { "All", "Open bite" }, Seed.Names(new MoviesDiag { Search = "crossbite" }));
            Assert.Equal(new[] { "All", "Narrow arch" }, Seed.Names(new MoviesDiag { Search = "palate" }));
        }

        [Fact]
        public void DiagnosesAndTreatmentsFilterByStoredPlaylist()
        {
            string shown = Seed.Diag("Shown");
            Seed.Diag("Other");
            string treat = Seed.Treat("Braces");
            Seed.Treat("Retainer");
            string pres = Seed.Pres("Brackets");
            Seed.DiagPres(shown, pres);
            Seed.TreatPres(treat, pres);
            Seed.DiagTreat(shown, treat);
            string playlist = Seed.Playlist("Visit");
            Seed.Item(playlist, pres, 0);

            // Only Shown and Braces link to the presentation in the playlist, so Other and
            // Retainer drop out.
            Assert.Equal(new[] { "All", "Shown" }, Seed.Names(new MoviesDiag { PlaylistID = playlist }));
            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(new MoviesTreat { PlaylistID = playlist }));

            MoviesTreat filtered = new MoviesTreat { PlaylistID = playlist };
            // Filter names a diagnosis. "Other" has no linked treatment and leaves the list empty,
            // with no "All", while "Shown" keeps Braces.
            filtered.Filter = "Other";
            Assert.Empty(filtered);
            filtered.Filter = "Shown";
            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(filtered));
        }

        [Fact]
        public void DiagnosisInsertUpdateAndDelete()
        {
            AquariumDiagnosisList list = new AquariumDiagnosisList();
            // An item with a blank name is rejected.
            Assert.False(list.Insert(new Diagnosis("", "", true)));

            Diagnosis added = new Diagnosis("", "Deep bite", true);
            Assert.True(list.Insert(added));
            Diagnosis again = new Diagnosis("", "Deep bite", true);
            // A duplicate name returns false but still receives the existing row's ID, as the ID
            // comparison shows.
            Assert.False(list.Insert(again));
            Assert.Equal(added.ID, again.ID);

            // Update and Delete take an index into the loaded list, so Load must run first. Index
            // 1 is the first real row because index 0 is "All".
            list.Load();
            Assert.True(list.Update(1, new Diagnosis("", "Overbite", false)));
            Assert.Equal("Overbite", Db.Scalar("SELECT diagName FROM AquariumDiagnosis WHERE diagID = '" + added.ID + "'"));
            Assert.True(list.Delete(1));
            Assert.Equal(new[] { "All" }, Seed.Names(list.Diagnoses));
            // Delete removed both the list entry and the table row.
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumDiagnosis"));

            Assert.True(list.Insert(new Diagnosis("", "Spacing", true)));
            // The count dropping to 0 shows that Insert appended Spacing as the list's last entry
            // without a reload, because that entry's ID is what gets deleted here.
            Assert.True(list.Delete(list.Diagnoses[list.Diagnoses.Count - 1].ID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumDiagnosis"));
        }

        [Fact]
        public void TreatmentsLoadByIdDiagnosisPresentationAndDiagnosisName()
        {
            string diag = Seed.Diag("Crowding");
            string braces = Seed.Treat("Braces");
            string aligner = Seed.Treat("Aligner");
            Seed.Treat("Extraction");
            Seed.DiagTreat(diag, braces);
            Seed.DiagTreat(diag, aligner);
            string pres = Seed.Pres("Brackets");
            Seed.TreatPres(braces, pres);

            AquariumTreatmentList list = new AquariumTreatmentList();
            list.Load();
            // Treatments come back by name, not in insert order.
            Assert.Equal(new[] { "All", "Aligner", "Braces", "Extraction" }, Seed.Names(list.Treatments));

            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(Load(new AquariumTreatmentList { TreatmentID = braces })));
            Assert.Equal(new[] { "All", "Aligner", "Braces" }, Seed.Names(Load(new AquariumTreatmentList { DiagnosisID = diag })));
            // Filter with a diagnosis name keeps that diagnosis's two linked treatments, and "All"
            // keeps every treatment.
            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(Load(new AquariumTreatmentList { PresentationID = pres })));
            Assert.Equal(new[] { "All", "Aligner", "Braces" }, Seed.Names(new MoviesTreat { Filter = "Crowding" }));
            Assert.Equal(new[] { "All", "Aligner", "Braces", "Extraction" }, Seed.Names(new MoviesTreat { Filter = "All" }));
        }

        /// <summary>
        /// Loads the given list and returns its Treatments, so each assertion can build and read a
        /// list in one expression.
        /// </summary>
        static System.Collections.Generic.List<Treatment> Load(AquariumTreatmentList list)
        {
            list.Load();
            return list.Treatments;
        }

        [Fact]
        public void TreatmentSearchLeavesOutTheLongerNumeral()
        {
            Seed.Treat("Phase I");
            // Phase II exists only so that "phase i" has a longer numeral to leave out.
            Seed.Treat("Phase II");
            Seed.DiagTreat(Seed.Diag("Retrusion"), Seed.Treat("Headgear"));

            Assert.Equal(new[] { "All", "Phase I" }, Seed.Names(new MoviesTreat { Search = "phase i" }));
            // "retrus" matches the start of the linked diagnosis name, Retrusion, not the
            // treatment's own name.
            Assert.Equal(new[] { "All", "Headgear" }, Seed.Names(new MoviesTreat { Search = "retrus" }));
        }

        [Fact]
        public void TreatmentInsertUpdateAndDelete()
        {
            AquariumTreatmentList list = new AquariumTreatmentList();
            Assert.False(list.Insert(new Treatment("", "", true)));
            Treatment added = new Treatment("", "Retainer", true);
            Assert.True(list.Insert(added));
            Treatment again = new Treatment("", "Retainer", true);
            Assert.False(list.Insert(again));
            Assert.Equal(added.ID, again.ID);

            list.Load();
            // This is the only row, so the unfiltered SELECT below reads the renamed value.
            Assert.True(list.Update(1, new Treatment("", "Bonded retainer", true)));
            Assert.Equal("Bonded retainer", Db.Scalar("SELECT treatName FROM AquariumTreatment"));
            Assert.True(list.Delete(1));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumTreatment"));
            // AddToDB writes directly, without the list, so Delete is given the ID read back from
            // the table rather than an index.
            Assert.True(new Treatment("", "Space maintainer", true).AddToDB());
            Assert.True(list.Delete(Db.Scalar("SELECT treatID FROM AquariumTreatment").ToString()));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumTreatment"));
        }

        [Fact]
        public void ExternalDiagnosesAndTreatmentsAreSavedAndRemoved()
        {
            // Objects built with true as the third argument, as in the external case here, can be
            // added, renamed and saved, then removed.
            Diagnosis diag = new Diagnosis("", "Spacing", true);
            Assert.True(diag.AddToDB());
            diag.Name = "Diastema";
            Assert.True(diag.SaveToDB());
            Assert.Equal("Diastema", Db.Scalar("SELECT diagName FROM AquariumDiagnosis"));
            Assert.True(diag.RemoveFromDB());
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumDiagnosis"));

            Treatment treat = new Treatment("", "Retainer", true);
            Assert.True(treat.AddToDB());
            treat.Name = "Clear retainer";
            Assert.True(treat.SaveToDB());
            Assert.Equal("Clear retainer", Db.Scalar("SELECT treatName FROM AquariumTreatment"));
            Assert.True(treat.RemoveFromDB());
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumTreatment"));
        }

        [Fact]
        public void InternalDiagnosisIsNeitherSavedNorRemoved()
        {
            // The row is seeded with external: false and the object is built with false. Save and
            // remove both return false, and the stored name stays Class I.
            Diagnosis diag = new Diagnosis(Seed.Diag("Class I", external: false), "Renamed", false);
            Assert.False(diag.SaveToDB());
            Assert.False(diag.RemoveFromDB());
            Assert.Equal("Class I", Db.Scalar("SELECT diagName FROM AquariumDiagnosis"));
        }

        [Fact]
        public void DiagnosisAndTreatmentLoadTheirLinks()
        {
            string diagID = Seed.Diag("Crowding");
            string treatID = Seed.Treat("Braces");
            Seed.DiagTreat(diagID, treatID);
            string pres = Seed.Pres("Brackets");
            Seed.DiagPres(diagID, pres);
            Seed.TreatPres(treatID, pres);

            Diagnosis diag = new Diagnosis(diagID, "Crowding", true);
            // Links are loaded on demand. Treatments start with an "All" entry, while
            // Presentations do not.
            diag.LoadTreatments();
            diag.LoadPresentations();
            Assert.Equal(new[] { "All", "Braces" }, Seed.Names(diag.Treatments));
            Assert.Equal(new[] { "Brackets" }, Seed.Names(diag.Presentations));

            Treatment treat = new Treatment(treatID, "Braces", true);
            treat.LoadPresentations();
            Assert.Equal(new[] { "Brackets" }, Seed.Names(treat.Presentations));
        }

        [Fact]
        public void NamesComeFromTheLanguageColumnWithEnglishFallback()
        {
            string translated = Seed.Diag("Crowding", order: 1);
            Seed.Diag("Spacing", order: 2);
            // Only Crowding gets a value in diagName1031, and Spacing has none there.
            Db.Exec("UPDATE AquariumDiagnosis SET diagName1031 = N'Engstand' WHERE diagID = '" + translated + "'");
            try
            {
                // Under de-DE the list shows the translated name for Crowding and the plain
                // diagName for Spacing.
                DolphinSettings.LocaleCultureName = "de-DE";
                Assert.Equal(new[] { "All", "Engstand", "Spacing" }, Seed.Names(new MoviesDiag()));
            }
            finally
            {
                // Resets the static locale so later tests read the default names.
                DolphinSettings.LocaleCultureName = "";
            }
        }
    }
}
