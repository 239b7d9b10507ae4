/*
 * Exercises the email text, application option and employee list classes against tables the
 * constructor empties. The tests write through the library, then read back through a fresh object
 * or a direct row count, so each assertion shows what reached the table.
 */
using System;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class OptionEmailEmployeeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with no options, email
        /// rows or employees.
        /// </summary>
        public OptionEmailEmployeeTests()
        {
            Db.Clear("ApplicationOptions", "AquariumEmail", "Employees");
        }

        [Fact]
        public void EmailTextIsMadeOnFirstUseAndKept()
        {
            AquariumEmail email = new AquariumEmail();
            // Constructing AquariumEmail alone creates its single row; the second instance below
            // reuses it, so the count is still 1.
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumEmail"));
            email.SetHeader("Dear patient,");
            email.SetFooter("Regards");
            email.SetSubject("Your visit");

            AquariumEmail again = new AquariumEmail();
            Assert.Equal("Dear patient,", again.GetHeader());
            Assert.Equal("Regards", again.GetFooter());
            Assert.Equal("Your visit", again.GetSubject());
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM AquariumEmail"));
        }

        [Fact]
        public void EmailRowsAreInsertedUpdatedAndDeleted()
        {
            dbAquariumEmails emails = new dbAquariumEmails("", "");
            Assert.True(emails.Insert(new dbAquariumEmail("", "B", "h", "f", "s")));
            Assert.True(emails.Insert(new dbAquariumEmail("", "A", "h", "f", "s")));
            // Load sorts the rows, so "A", inserted second, is at index 0, and the index-based
            // Update and Delete act on it.
            emails.Load("", "");
            Assert.Equal("A", emails.Rows[0].Description);
            Assert.True(emails.Update(0, new dbAquariumEmail("", "A", "header", "f", "s")));
            Assert.Equal("header", new dbAquariumEmails("WHERE emailDescription = 'A'", "").Rows[0].Header);
            Assert.True(emails.Delete(0));
            // Delete has an index overload and an ID overload; after the first delete only "B" is
            // left at index 0.
            Assert.True(emails.Delete(emails.Rows[0].ID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM AquariumEmail"));
        }

        [Fact]
        public void OptionsKeepTheirKeysUnique()
        {
            dbApplicationOptions options = new dbApplicationOptions();
            // An empty key is refused, and so is "zoom", which differs from the stored "Zoom" only
            // by case.
            Assert.False(options.Insert(new dbApplicationOption("", "", "v", 1, "")));
            Assert.True(options.Insert(new dbApplicationOption("", "Zoom", "2", 1, "zoom level")));
            Assert.True(options.Insert(new dbApplicationOption("", "Autoplay", "on", 1, "")));
            Assert.False(options.Insert(new dbApplicationOption("", "zoom", "3", 1, "")));

            options.Load("", "");
            Assert.Equal("Autoplay", options.Rows[0].Key);
            // After sorting, index 1 is "Zoom"; changing its key to "Scale" is refused, while
            // "ZOOM" matches it apart from case, so the new value is saved.
            Assert.False(options.Update(1, new dbApplicationOption("", "Scale", "3", 1, "")));
            Assert.True(options.Update(1, new dbApplicationOption("", "ZOOM", "3", 2, "")));
            Assert.Equal("3", new dbApplicationOptions("WHERE aoKey = 'Zoom'", "").Rows[0].Value);

            Assert.True(options.Delete(0));
            Assert.True(options.Delete("Zoom"));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM ApplicationOptions"));
        }

        [Fact]
        public void EmployeesAreListedAllOrOne()
        {
            Guid eve = Guid.NewGuid();
            Db.Exec("INSERT INTO Employees (empID, empName) VALUES ('" + eve + "', 'Eve Ames')");
            Db.Exec("INSERT INTO Employees (empID, empName) VALUES (NEWID(), NULL)");

            // An empty ID lists every employee, including the one with a null name; a GUID string
            // lists only that employee.
            Assert.Equal(2, new EmployeeList("").Employees.Count);
            Assert.Equal(new[] { "Eve Ames" }, new EmployeeList(eve.ToString()).Employees.ToArray());
        }
    }
}
