/*
 * Tests the recently played library view of AquariumPresentationList. That view is built from
 * AQPLAY and AQFINISH rows in DatabaseLog, whose dlOldID holds a presentation ID. The constructor
 * seeds three presentations and their log rows. Recent builds a list on that library, either in
 * the limited view, one row per presentation, or in the full view, where each play is merged with
 * its finish. Each test then narrows the list with a filter. Presentation.PatientGUID is static,
 * so Dispose resets it after every test.
 */
using System;
using System.Linq;
using System.Threading;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class PlayLogTests : IDisposable
    {
        /// <summary>
        /// IDs of presentations A, B and C as returned by Seed.Pres.
        /// </summary>
        string _a, _b, _c;
        readonly Guid _patient = Guid.NewGuid(), _employee = Guid.NewGuid();

        /// <summary>
        /// A played to the end on 5 January, B played 40% on 6 January, C started on 4 January
        /// and never finished; only A was played for the patient, by the employee.
        /// </summary>
        public PlayLogTests()
        {
            Seed.Reset();
            Db.Clear("Employees", "Patients");
            _a = Seed.Pres("A");
            _b = Seed.Pres("B");
            _c = Seed.Pres("C");
            Db.Exec("INSERT INTO Patients (patID, patOtherID, patFirstName, patLastName) VALUES ('" + _patient + "', '77', 'Anna', 'Smith')");
            Db.Exec("INSERT INTO Employees (empID, empFirstName, empLastName, empName) VALUES ('" + _employee + "', 'Eve', 'Ames', 'Eve Ames')");
            Log(_a, "AQPLAY", "2026-01-05 10:00:00", 0, true);
            Log(_a, "AQFINISH", "2026-01-05 10:05:00", 100, true);
            Log(_b, "AQPLAY", "2026-01-06 11:00:00", 0, false);
            Log(_b, "AQFINISH", "2026-01-06 11:01:00", 40, false);
            Log(_c, "AQPLAY", "2026-01-04 09:00:00", 0, false);
        }

        public void Dispose()
        {
            Presentation.PatientGUID = Guid.Empty;
        }

        void Log(string pres, string code, string date, int amount, bool ours)
        {
            // Entries marked ours carry the test's patient and employee IDs; the rest store NULL
            // in both columns, which the patient and employee filters rely on.
            string who = ours ? "'" + _patient + "', '" + _employee + "'" : "NULL, NULL";
            Db.Exec("INSERT INTO DatabaseLog (dlID, ltCode, dlDate, dlAmount, dlOldID, patID, empID) VALUES (NEWID(), '" + code + "', '" + date + "', " + amount + ", '" + pres + "', " + who + ")");
        }

        static AquariumPresentationList Recent(bool all)
        {
            return new AquariumPresentationList { PlaylistID = dbAquariumPlaylists.GetRecentlyPlayedLibraryName(), ShowAllRecentlyPlayed = all };
        }

        static string[] Load(AquariumPresentationList list)
        {
            Assert.True(list.Load());
            return Seed.Names(list.Presentations);
        }

        [Fact]
        public void LimitedViewListsDistinctPresentationsNewestFirst()
        {
            // Newest first by log time, with one row per presentation even though A and B each
            // have two entries.
            Assert.Equal(new[] { "B", "A", "C" }, Load(Recent(false)));

            AquariumPresentationList limited = Recent(false);
            limited.RecentlyPlayedDisplayLimit = 2;
            Assert.Equal(new[] { "B", "A" }, Load(limited));

            AquariumPresentationList completed = Recent(false);
            completed.ShowOnlyCompleted = true;
            // B finished at only 40 and C has no finish entry, so only A counts as completed.
            Assert.Equal(new[] { "A" }, Load(completed));
        }

        [Fact]
        public void FullViewMergesEachPlayWithItsFinish()
        {
            AquariumPresentationList full = Recent(true);
            // C has a play but no finish, so the full view leaves it out.
            Assert.Equal(new[] { "B", "A" }, Load(full));
            Presentation b = full.Presentations[0], a = full.Presentations[1];
            Assert.Equal(40, b.LogPercent);
            // The expected start time is the finish entry's 11:01, not the play entry's 11:00.
            Assert.Equal(new DateTime(2026, 1, 6, 11, 1, 0), b.LogStartTime);
            Assert.Equal(100, a.LogPercent);
            Assert.Equal("Anna", a.InternalLogEntry.PatFirstName);
            Assert.Equal("77", a.LogPatOtherID);
            Assert.Equal("Eve", a.InternalLogEntry.EmpFirstName);

            full.ShowOnlyCompleted = true;
            Assert.Equal(new[] { "A" }, Load(full));

            // The literal library ID is expected to give the same full view through
            // MoviesPresNoUI.
            MoviesPresNoUI movies = new MoviesPresNoUI { PlaylistID = "LIB_RECENTLYPLAYED", ShowAllRecentlyPlayed = true };
            movies.Load(false);
            Assert.Equal(new[] { "B", "A" }, Seed.Names(movies));
        }

        [Fact]
        public void DatesPatientAndEmployeeNarrowTheLog()
        {
            AquariumPresentationList days = Recent(false);
            days.DateFrom = new DateTime(2026, 1, 5, 15, 0, 0);
            days.DateTo = new DateTime(2026, 1, 5, 8, 0, 0);
            // The bounds are given in reverse order, and their times exclude A's entries, yet A is
            // listed, so the filter is expected to compare whole days in either order.
            Assert.Equal(new[] { "A" }, Load(days));

            AquariumPresentationList patient = Recent(false);
            patient.ShowCurrentPatientOnly = true;
            Presentation.PatientGUID = _patient;
            Assert.Equal(new[] { "A" }, Load(patient));
            Presentation.PatientGUID = Guid.Empty;
            // With PatientGUID empty, ShowCurrentPatientOnly no longer narrows the list.
            Assert.Equal(new[] { "B", "A", "C" }, Load(patient));

            AquariumPresentationList employee = Recent(false);
            employee.ShowCurrentEmployeeOnly = true;
            employee.EmployeeID = _employee.ToString();
            Assert.Equal(new[] { "A" }, Load(employee));

            AquariumPresentationList byPatient = Recent(true);
            byPatient.PatID = _patient.ToString();
            Assert.Equal(new[] { "A" }, Load(byPatient));
        }

        [Fact]
        public void PlaysOfDeletedPresentationsAreSkipped()
        {
            Db.Exec("DELETE FROM AquariumPresentation WHERE presID = '" + _b + "'");
            AquariumPresentationList deleted = Recent(false);
            deleted.ShowDeleted = true;
            // ShowDeleted is set, yet B's plays are dropped because its presentation row is gone.
            Assert.Equal(new[] { "A", "C" }, Load(deleted));
        }

        [Fact]
        public void PresentationsLogTheirPlays()
        {
            Db.Clear("DatabaseLog");
            Presentation p = new Presentation();
            p.Load(new Guid(_c));
            Assert.True(p.LogMoviePlayed(_patient.ToString(), ""));
            // The pause keeps the finish entry's time after the play entry's.
            Thread.Sleep(20);
            Assert.True(p.LogMovieFinished(_patient.ToString(), "", 75));

            // The empty employee argument is stored as NULL, and the entry records this machine's
            // name.
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM DatabaseLog WHERE ltCode = 'AQPLAY' AND dlAmount = 0 AND dlOldID = '" + _c +
                                      "' AND patID = '" + _patient + "' AND empID IS NULL AND dlCompName = '" + Environment.MachineName + "' AND dlProgramVersion = '1.0.0.0'"));
            AquariumPresentationList full = Recent(true);
            Assert.Equal(new[] { "C" }, Load(full));
            Assert.Equal(75, full.Presentations[0].LogPercent);
        }
    }
}
