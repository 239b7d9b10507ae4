/*
 * Shared fixture for the "Dolphin" collection: StandIn's constructor runs once before those tests
 * and starts a server process whose path comes from assembly metadata. It takes the server's port
 * from the first output line, writes a Dolphin.ini pointing at it into a fresh temp folder, and
 * makes that folder current. Dispose stops the process and deletes the folder. Db lets tests reach
 * the same database and ini directly. Parallel runs are turned off for the whole assembly because
 * the current directory, the ini and static fields are shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Imaging.SQL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Imaging.SQL.Tests
{
    [CollectionDefinition("Dolphin")]
    public class DolphinCollection : ICollectionFixture<StandIn>
    {
    }

    /// <summary>
    /// Starts the SQL Server stand-in on a free loopback port with a fresh database, and makes a
    /// temporary folder the current directory, with the Dolphin.ini that points at the stand-in
    /// and a Working folder, before any setting is read.
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Static so that tests and Db can reach the paths without taking the fixture as a
        /// parameter.
        /// </summary>
        public static string Folder;
        public static string Working;
        public static string Aquarium;
        private Process _server;

        public StandIn()
        {
            // The "N" GUID format is 32 hex digits with no hyphens, giving each run its own
            // folder.
            Folder = Path.Combine(Path.GetTempPath(), "imaging-sql-" + Guid.NewGuid().ToString("N"));
            Working = Path.Combine(Folder, "Working");
            Aquarium = Path.Combine(Working, "Aquarium");
            // This also creates Folder and Working, which are its parents.
            Directory.CreateDirectory(Aquarium);

            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // First throws if no metadata entry has the key "StandIn".
            string server = typeof(StandIn).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "StandIn").Value;
            // Port 0 lets the server pick a free port, which it reports on its output.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + server + "\" --port 0 --schema \"" + Path.Combine(bin, "DolphinPlatform.sql") +
                                                          "\" --db \"" + Path.Combine(Folder, "dolphin.db") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            _server = Process.Start(start);
            // Failed statements are logged on the stand-in's error output.
            _server.ErrorDataReceived += (sender, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
            // Error output is read asynchronously and echoed, while standard output is read once,
            // synchronously, below.
            _server.BeginErrorReadLine();
            // This blocks until the server prints its listening line; for "...:51234" the port is
            // "51234", the text after the last colon.
            string listening = _server.StandardOutput.ReadLine();
            string port = listening.Substring(listening.LastIndexOf(':') + 1);

            File.WriteAllLines(Path.Combine(Folder, "Dolphin.ini"), new[]
            {
                "[Environment]",
                "DolDBServer=127.0.0.1," + port,
                "Working=" + Working,
                "OverrideConnectionString=Data Source={server};Database=DolphinTest;Connect Timeout=10;UID={userid};PWD={password};"
            });
            // This is done last, so that relative "dolphin.ini" paths in the tests and in Db
            // resolve to Folder.
            Directory.SetCurrentDirectory(Folder);
        }

        public void Dispose()
        {
            // The process is stopped and waited for before its folder, which holds dolphin.db, is
            // deleted.
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Direct access to the stand-in's database for setting up and checking rows.
    /// </summary>
    public static class Db
    {
        public static dbConnection Sql = new dbConnection();

        public static void Exec(string query)
        {
            // Exactly one affected row is required, and the cache is cleared after each change.
            Assert.Equal(1, Sql.ExecuteCommand(query));
            dbConnection.ClearCache();
        }

        public static object Scalar(string query)
        {
            return Sql.ExecuteScalar(query, null);
        }

        public static void Clear(params string[] tables)
        {
            foreach (string table in tables)
                Exec("DELETE FROM " + table);
        }

        public static void Set(string section, string key, string value)
        {
            // This writes to the same ini in the current directory that DolphinSettings reads.
            new IniClass("dolphin.ini").IniWriteValue(section, key, value, false);
        }
    }
}
