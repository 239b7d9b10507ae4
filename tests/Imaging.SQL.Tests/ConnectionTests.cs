/*
 * Exercises dbConnection and the Db.Sql helpers against the shared "Dolphin" test database. It
 * covers result caching, typed query parameters, SQL string quoting, connection-string settings,
 * silent and failing commands, and the credential and path helpers. Each test seeds the rows it
 * counts and then reads them back through the query methods. Tests that change shared settings
 * restore them in a finally block, because the Collection attribute makes xUnit run this class one
 * test at a time with the other classes sharing the database.
 */
using System;
using System.Data;
using System.IO;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class ConnectionTests
    {
        /// <summary>
        /// Counts rows by reading the reader to its end, so the reader is used up afterwards. With
        /// several result sets, Read stops at the end of the first one, so only that table's rows
        /// are counted.
        /// </summary>
        static int Count(DataTableReader reader)
        {
            int n = 0;
            while (reader.Read()) n++;
            return n;
        }

        /// <summary>
        /// Builds the INSERT by string concatenation and relies on Db.Sql.sqlString to quote and
        /// escape each value. Rows added this way get aoStatus 1, unlike the direct inserts in the
        /// cache test.
        /// </summary>
        static void AddOption(string key, string value)
        {
            Db.Exec("INSERT INTO ApplicationOptions (aoID, aoKey, aoValue, aoStatus) VALUES (NEWID(), " + Db.Sql.sqlString(key) + ", " + Db.Sql.sqlString(value) + ", 1)");
        }

        [Fact]
        public void CachedResultStaysUntilClearCache()
        {
            // Every row this test adds has aoValue 'cache', so the expected counts follow only
            // these inserts.
            string query = "SELECT aoKey FROM ApplicationOptions WHERE aoValue = 'cache'";
            AddOption("cache1", "cache");
            // The second argument true asks for a cached result, so this first call stores a
            // one-row result for this exact query text.
            Assert.Equal(1, Count(Db.Sql.OpenRecordset(query, true)));

            // The new row goes through a separate dbConnection, so the cached read still returns
            // 1, while the uncached read (false) sees 2.
            new dbConnection().ExecuteCommand("INSERT INTO ApplicationOptions (aoID, aoKey, aoValue) VALUES (NEWID(), 'cache2', 'cache')");
            Assert.Equal(1, Count(Db.Sql.OpenRecordset(query, true)));
            Assert.Equal(2, Count(Db.Sql.OpenRecordset(query, false)));

            new dbConnection().ExecuteCommand("INSERT INTO ApplicationOptions (aoID, aoKey, aoValue) VALUES (NEWID(), 'cache3', 'cache')");
            // ClearCache is static and is not tied to one connection; after it the cached read
            // sees all three rows.
            dbConnection.ClearCache();
            Assert.Equal(3, Count(Db.Sql.OpenRecordset(query, true)));
            // The appended COUNT statement adds a second result set, but Count reads only the
            // first one, so the result is 3, not 4.
            Assert.Equal(3, Count(Db.Sql.OpenRecordset(query + "; SELECT COUNT(*) FROM ApplicationOptions", false)));
        }

        [Fact]
        public void ParametersTravelWithTheirTypes()
        {
            Guid id = Guid.NewGuid();
            dbQueryParameters insert = new dbQueryParameters();
            // Each parameter carries an explicit SqlDbType. The quote in "param'key" needs no
            // escaping because it is sent as a value, and the null description comes back as
            // DBNull below.
            insert.Add("@id", SqlDbType.UniqueIdentifier, id);
            insert.Add("@key", SqlDbType.NVarChar, "param'key");
            insert.Add("@status", SqlDbType.TinyInt, 3);
            insert.Add("@description", SqlDbType.NVarChar, null);
            // ExecuteCommand returns the number of affected rows, which is 1 for this single
            // insert.
            Assert.Equal(1, Db.Sql.ExecuteCommand("INSERT INTO ApplicationOptions (aoID, aoKey, aoStatus, aoDescription) VALUES (@id, @key, @status, @description)", insert));

            dbQueryParameters select = new dbQueryParameters();
            select.Add("@id", SqlDbType.UniqueIdentifier, id);
            DataTableReader reader = Db.Sql.OpenRecordset("SELECT aoKey, aoStatus, aoDescription FROM ApplicationOptions WHERE aoID = @id", select);
            Assert.True(reader.Read());
            Assert.Equal("param'key", reader.GetString(0));
            // A TinyInt column reads back as a byte, so the expected value is cast to byte for
            // Assert.Equal to match.
            Assert.Equal((byte)3, reader.GetByte(1));
            Assert.True(reader.IsDBNull(2));

            dbQueryParameters count = new dbQueryParameters();
            // The upper-case key is expected to match the stored lower-case key, so this lookup is
            // case-insensitive.
            count.Add("@key", SqlDbType.NVarChar, "PARAM'KEY");
            Assert.Equal(1, Db.Sql.ExecuteScalar("SELECT COUNT(*) FROM ApplicationOptions WHERE aoKey = @key", count));
        }

        [Fact]
        public void QuotedNamesAreStoredAndReadBack()
        {
            AddOption("quote", "O'Hara");
            Assert.Equal("O'Hara", Db.Scalar("SELECT aoValue FROM ApplicationOptions WHERE aoKey = 'quote'"));
            // sqlString keeps outer quotes that are already present and doubles the inner one:
            // 'O'Hara' becomes 'O''Hara'. A lone quote is treated as content instead: it is
            // doubled and wrapped, giving four quotes.
            Assert.Equal("'O''Hara'", Db.Sql.sqlString("'O'Hara'"));
            Assert.Equal("''''", Db.Sql.sqlString("'"));
            // An empty GUID becomes the unquoted SQL literal NULL.
            Assert.Equal("NULL", Db.Sql.sqlGUID(Guid.Empty));
        }

        [Fact]
        public void WithoutOverrideTheConnectionTakesAddlConnStringOnce()
        {
            // Saves the current override so that the finally block can put it back.
            string over = new IniClass("dolphin.ini").IniReadValue("Environment", "OverrideConnectionString", "");
            Assert.Equal("DolphinTest", DolphinSettings.SQLInitialCatalog);
            // Removes the override so the connection is built from the settings, with
            // AddlConnString added. The query must still run and return an int count.
            Db.Set("Environment", "OverrideConnectionString", null);
            Db.Set("Environment", "AddlConnString", "Max Pool Size=10");
            try
            {
                Assert.IsType<int>(Db.Scalar("SELECT COUNT(*) FROM ApplicationOptions"));
            }
            finally
            {
                // Restores both values even if the query throws, because later tests read the same
                // settings.
                Db.Set("Environment", "OverrideConnectionString", over);
                Db.Set("Environment", "AddlConnString", null);
            }
        }

        [Fact]
        public void ExecuteSilentReportsFailureWithoutAMessage()
        {
            // A statement that runs but matches no rows still counts as success. A missing table
            // gives false, with no message.
            Assert.True(Db.Sql.ExecuteSilent("UPDATE ApplicationOptions SET aoStatus = 1 WHERE aoKey = 'none'"));
            Assert.False(Db.Sql.ExecuteSilent("UPDATE NoSuchTable SET x = 1"));
        }

        [Fact]
        public void FailedCommandIsRolledBackAndShown()
        {
            // Without a display, the error's message box throws instead of showing.
            Assert.Throws<TypeInitializationException>(() => Db.Sql.ExecuteCommand(
                "INSERT INTO ApplicationOptions (aoID, aoKey) VALUES (NEWID(), 'rolledback'); INSERT INTO NoSuchTable VALUES (1)"));
            // The first INSERT ran in the same batch as the failing one, so a zero count shows
            // that the whole batch was rolled back.
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM ApplicationOptions WHERE aoKey = 'rolledback'"));
        }

        [Fact]
        public void NoCredentialsWithoutDecodedDpDat()
        {
            // Writes an empty dp.dat into the working folder, and IsValidDpDat is then expected to
            // return false.
            File.WriteAllText(Path.Combine(StandIn.Working, "dp.dat"), "");
            Assert.False(new dbConnection().IsValidDpDat());
            // ComputerName is expected to equal the local machine name.
            Assert.Equal(Environment.MachineName, DolphinSettings.ComputerName);
            // The test expects this drive-letter path to be returned unchanged.
            Assert.Equal("Q:\\media\\a.mp4", dbConnection.GetUNCPath("Q:\\media\\a.mp4"));
        }
    }
}
