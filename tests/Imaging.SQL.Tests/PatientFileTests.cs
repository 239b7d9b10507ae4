/*
 * Checks that Patient.GetPatient reads patients from .PF files in StandIn.Working. WritePatient
 * writes separator-delimited header and timepoint lines, a [Dolphin] section of name and contact
 * fields, and two empty image files. The tests read names, dates, timepoints and images back,
 * check cloaking and a missing file, and sort timepoint lists built by hand.
 */
using System;
using System.IO;
using Imaging.SQL;
using Imaging.SQL.PF;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class PatientFileTests
    {
        /// <summary>
        /// Field separator inside the header and timepoint lines.
        /// </summary>
        const char S = '\u0001';

        static void WritePatient(string id)
        {
            File.WriteAllLines(Path.Combine(StandIn.Working, id + ".PF"), new[]
            {
                S + "x" + S + "y" + S + "z" + S + "5-7-98" + S + "2" + S + "F",
                "2",
                "0) " + S + "1-15-2020" + S + "Initial records" + S + id + "00",
                "1) " + S + "6-1-2021" + S + "Progress" + S + id + "01",
                "[Dolphin]",
                "LastName=Smith",
                "FirstName=Anna",
                "Phone1=555-1234",
                "Notes=Allergic to latex"
            });
            // Both image files start with id + "01", the last field of the second timepoint line,
            // so only that timepoint has images.
            File.WriteAllText(Path.Combine(StandIn.Working, id + "01.I23"), "");
            File.WriteAllText(Path.Combine(StandIn.Working, id + "01.I05"), "");
        }

        [Fact]
        public void GetPatientWithoutUseDBReadsThePfFile()
        {
            WritePatient("P100");
            Patient p = Patient.GetPatient("P100");

            Assert.Equal("pfPatient", p.GetType().Name);
            Assert.Equal("Smith", p.LastName);
            Assert.Equal("Anna", p.FirstName);
            Assert.Equal("555-1234", p.Phone1);
            Assert.Equal("Allergic to latex", p.Notes);
            Assert.Equal(new DateTime(1998, 5, 7), p.Birthdate);
            Assert.Equal("F", p.Gender);
            Assert.Equal(3, p.Norm);
            Assert.Equal(2, p.Timepoints.Count);
            Assert.Equal("Progress", p.GetTimepointNameAtIndex(1));
            Assert.Equal("", p.GetTimepointNameAtIndex(7));
            Assert.Equal(new DateTime(2021, 6, 1), p.GetTimepointDateAtIndex(1));

            TimepointImages images = p.Timepoints.GetTimepointAtIndex(1).Images;
            Assert.Equal(2, images.Count);
            // GetImage(2, 3) finds the file ending in .I23, and GetImage("05") finds the one
            // ending in .I05.
            Assert.Equal(StandIn.Working + "\\P10001.I23", images.GetImage(2, 3).ImageFile);
            Assert.NotNull(images.GetImage("05"));
            Assert.Empty(p.Timepoints.GetTimepointAtIndex(0).Images);
            // Opening the file with FileShare.None fails if the reader still holds it, so this
            // line shows the file was released.
            using (new FileStream(Path.Combine(StandIn.Working, "P100.PF"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void CloakPatientNamesShortensTheNames()
        {
            WritePatient("P101");
            Db.Set("defaults", "CloakPatientNames", "1");
            try
            {
                Patient p = Patient.GetPatient("P101");
                // With CloakPatientNames set to "1", each name keeps its first three letters and
                // then '*'.
                Assert.Equal("Smi*", p.LastName);
                Assert.Equal("Ann*", p.FirstName);
            }
            finally
            {
                // Cleared in finally so later tests in the collection read names uncloaked even if
                // an assertion fails.
                Db.Set("defaults", "CloakPatientNames", null);
            }
        }

        [Fact]
        public void MissingFileGivesAnEmptyPatient()
        {
            Patient p = Patient.GetPatient("NOFILE");
            Assert.Empty(p.Timepoints);
            Assert.Null(p.LastName);
        }

        [Fact]
        public void TimepointsSortByCodeAndByDate()
        {
            pfTimepoints tps = new pfTimepoints();
            tps.Add(new pfTimepoint("3) " + S + "1-1-2020" + S + "c" + S + "n"));
            tps.Add(new pfTimepoint("x) " + S + "1-1-2019" + S + "x" + S + "n"));
            tps.Add(new pfTimepoint("1) " + S + "1-1-2021" + S + "a" + S + "n"));

            tps.SortByIndex();
            // SortByIndex puts the non-numeric code "x" before the numeric codes 1 and 3;
            // SortByDate then orders by the date field, earliest first.
            Assert.Equal(new[] { "x", "1", "3" }, new[] { tps[0].TPCode, tps[1].TPCode, tps[2].TPCode });

            tps.SortByDate();
            Assert.Equal(new[] { "x", "3", "1" }, new[] { tps[0].TPCode, tps[1].TPCode, tps[2].TPCode });
        }
    }
}
