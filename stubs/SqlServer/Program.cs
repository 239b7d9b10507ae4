// Stand-in for Microsoft SQL Server, for running and testing Imaging.SQL where no SQL Server can
// be had. It listens on 127.0.0.1, speaks TDS 7.4 to the real SqlClient (no encryption, any
// login) and runs what it receives on a SQLite database that it creates from the library's own
// T-SQL schema (src/DolphinPlatform.sql). Only the T-SQL that the library sends is carried over.
//
//   SqlServerStandIn --schema <DolphinPlatform.sql> [--port <n>] [--db <file>]
//
// It prints "listening on 127.0.0.1:<port>" once it accepts connections; port 0 picks a free one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string schema = null, db = null;
            int port = 14330;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--schema") schema = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--db") db = args[i + 1];
            }
            if (schema == null)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn --schema <DolphinPlatform.sql> [--port <n>] [--db <file>]");
                return 2;
            }
            if (db == null)
                db = Path.Combine(Path.GetTempPath(), "dolphin-standin-" + Guid.NewGuid().ToString("N") + ".db");

            string connectionString = new SqliteConnectionStringBuilder { DataSource = db, Pooling = false }.ToString();
            using (SqliteConnection setup = Session.Open(connectionString))
                CreateSchema(setup, File.ReadAllText(schema));

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread t = new Thread(() => new Session(client, connectionString).Run());
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// Runs each CREATE TABLE of the T-SQL schema. The declared types are kept, since they
        /// decide the TDS types of the result columns; text and GUID columns compare without case.
        /// </summary>
        static void CreateSchema(SqliteConnection connection, string script)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                string text = Regex.Replace(batch, @"--[^\n]*", "").Trim();
                if (text.Length == 0)
                    continue;
                text = Regex.Replace(text, @"\(max\)", "(1073741823)", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"\b(nvarchar\s*\(\s*\d+\s*\)|uniqueidentifier)", "$1 COLLATE NOCASE", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"DEFAULT\s+NEWID\(\)", "DEFAULT (NEWID())", RegexOptions.IgnoreCase);
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = text;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
