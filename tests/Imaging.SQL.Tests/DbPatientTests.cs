/*
 * Checks that, with the UseDB setting at "1", Patient lookups by chart ID or GUID return dbPatient
 * objects filled from the Patients, Timepoints, TimepointImages and Phones tables. The constructor
 * clears those tables and seeds one patient, D100, with three timepoints and three images on the
 * latest one. xUnit creates a new instance for each test, so every test starts from that data.
 * Dispose sets UseDB back and resets the static DBPresentation.PatientID, because both are shared
 * by every test in the collection.
 */
using System;
using System.IO;
using System.Linq;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class DbPatientTests : IDisposable
    {
        readonly Guid _patient = Guid.NewGuid();
        /// <summary>
        /// The timepoint with code '2', and the only one that gets images.
        /// </summary>
        readonly Guid _later = Guid.NewGuid();

        public DbPatientTests()
        {
            Db.Clear("Patients", "Timepoints", "TimepointImages", "Phones");
            Db.Exec("INSERT INTO Patients (patID, patOtherID, patFirstName, patLastName, patPhone1, patNotes, patBirthdate, patGender, patNorm) " +
                    "VALUES ('" + _patient + "', 'D100', 'Anna', 'Smith', '555-1234', 'Latex', '1998-5-7', 'F', 3)");
            // Inserted first even though its code is 2, so the index assertions show that the
            // loaded list is not kept in insert order.
            Db.Exec("INSERT INTO Timepoints (tpID, patID, tpCode, tpDescription, tpDate) VALUES ('" + _later + "', '" + _patient + "', '2', 'Progress', '2021-06-01')");
            Db.Exec("INSERT INTO Timepoints (tpID, patID, tpCode, tpDescription, tpDate) VALUES (NEWID(), '" + _patient + "', '0', 'Initial', '2020-01-15')");
            Db.Exec("INSERT INTO Timepoints (tpID, patID, tpCode, tpDescription, tpDate) VALUES (NEWID(), '" + _patient + "', '1', 'Mid', '2020-09-15')");
            // Image types are inserted as 23, 5, 10. The test expects 5, 10, 23, a numeric order
            // that a text sort ("10", "23", "5") would not give.
            foreach (string type in new[] { "23", "5", "10" })
                Db.Exec("INSERT INTO TimepointImages (tpiID, patID, tpID, tpiImageFile, tpiImageType) VALUES (NEWID(), '" + _patient + "', '" + _later + "', 'img" + type + ".jpg', '" + type + "')");
            // GetPatient reads the Patients table only while UseDB is "1". The unknown-patient
            // test shows that the GUID lookup returns null at "0".
            Db.Set("Environment", "UseDB", "1");
        }

        public void Dispose()
        {
            Db.Set("Environment", "UseDB", null);
            DBPresentation.PatientID = "";
        }

        [Fact]
        public void GetPatientWithUseDBReadsThePatientsTable()
        {
            Patient p = Patient.GetPatient("D100");
            Assert.IsType<dbPatient>(p);
            Assert.Equal(_patient, p.ID);
            Assert.Equal("D100", p.DolphinID);
            Assert.Equal("Smith", p.LastName);
            Assert.Equal("Anna", p.FirstName);
            Assert.Equal("555-1234", p.Phone1);
            Assert.Equal("Latex", p.Notes);
            Assert.Equal(new DateTime(1998, 5, 7), p.Birthdate);
            Assert.Equal("F", p.Gender);
            Assert.Equal(3, p.Norm);

            Assert.Equal(3, p.Timepoints.Count);
            // Index 2 is the latest timepoint, 'Progress', and index 0 is the earliest date.
            Assert.Equal("Progress", p.GetTimepointNameAtIndex(2));
            Assert.Equal(new DateTime(2020, 1, 15), p.GetTimepointDateAtIndex(0));
            // After SortByIndex the codes read 0, 1, 2.
            p.Timepoints.SortByIndex();
            Assert.Equal(new[] { "0", "1", "2" }, p.Timepoints.Select(t => t.TPCode).ToArray());

            TimepointImages images = p.Timepoints.GetTimepointAtIndex(2).Images;
            Assert.Equal(new[] { "5", "10", "23" }, images.Select(i => i.ImageType).ToArray());
            // GetImage(2, 3) is expected to return img23.jpg, the last entry of the sorted images.
            Assert.Equal("img23.jpg", images.GetImage(2, 3).ImageFile);
            // Looking up an image by its type string gives a dbTimepointImage whose TimepointGUID
            // links it back to _later.
            Assert.Equal(_later, ((dbTimepointImage)images.GetImage("10")).TimepointGUID);
            // The earliest timepoint has no images, so its collection is empty rather than null.
            Assert.Empty(p.Timepoints.GetTimepointAtIndex(0).Images);

            // The GUID overload finds the same patient.
            Assert.Equal("Smith", Patient.GetPatient(_patient).LastName);
        }

        [Fact]
        public void UnknownPatientIsEmptyAndGuidLookupNeedsUseDB()
        {
            // An unknown chart ID returns an object with no timepoints and a null LastName, not
            // null itself.
            Patient unknown = Patient.GetPatient("NOBODY");
            Assert.Empty(unknown.Timepoints);
            Assert.Null(unknown.LastName);
            Assert.Empty(Patient.GetPatient(Guid.NewGuid()).Timepoints);

            Db.Set("Environment", "UseDB", "0");
            // With UseDB at "0", the GUID overload returns null instead of an empty patient.
            Assert.Null(Patient.GetPatient(_patient));
        }

        [Fact]
        public void PatientImagePresentationShowsTheLatestTimepoint()
        {
            Assert.Equal(3, dbPatient.GetTimepointCount("D100"));
            Assert.Equal(0, dbPatient.GetTimepointCount("NOBODY"));

            // The expected name joins D100, the latest timepoint's code padded to 02, and I05 for
            // image type 5. Timepoint "-1" selects that latest timepoint.
            File.WriteAllText(Path.Combine(StandIn.Working, "D10002.I05"), "");
            DBPresentation.PatientID = "D100";
            DBPresentation pres = new DBPresentation { IsDolphinImage = true, Timepoint = "-1", DolImageTypeNum = "5" };
            Assert.Equal(StandIn.Working + "\\D10002.I05", pres.ImageFile);
            // For type 7, for which no file was written, ThumbFile is expected to be the packaged
            // logo resource URI.
            pres.DolImageTypeNum = "7";
            Assert.Equal("pack://application:,,,/AquariumBrowser;component/Images/dol_logo.bmp", pres.ThumbFile);
        }

        [Fact]
        public void PhonesLoadForAPatient()
        {
            // Two phones for the seeded patient, inserted with index 2 before index 1. A third
            // belongs to a random patient and must be excluded by the WHERE clause.
            Db.Exec("INSERT INTO Phones (phoneID, patID, phoneType, phoneNumber, phoneIndex) VALUES (NEWID(), '" + _patient + "', 'Mobile', '555-9', 2)");
            Db.Exec("INSERT INTO Phones (phoneID, patID, phoneType, phoneNumber, phoneIndex) VALUES (NEWID(), '" + _patient + "', 'Home', '555-1', 1)");
            Db.Exec("INSERT INTO Phones (phoneID, patID, phoneType, phoneNumber, phoneIndex) VALUES (NEWID(), NEWID(), 'Work', '555-5', 1)");

            dbPhones phones = new dbPhones();
            // Load receives the WHERE text, with the patient GUID joined in.
            phones.Load("WHERE patID = '" + _patient + "'");
            // The phones come back ordered by phoneIndex: Home (1) then Mobile (2). So phones[1]
            // is the mobile number, 555-9.
            Assert.Equal(new[] { "Home", "Mobile" }, phones.Select(ph => ph.Type).ToArray());
            Assert.Equal("555-9", phones[1].Number);
        }
    }
}
