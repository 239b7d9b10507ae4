// One client connection of the SQL Server stand-in: TDS packets in, SQLite work, TDS tokens out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Session
    {
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10,
                   TransactionManager = 0x0E, PreLogin = 0x12;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        readonly TcpClient _client;
        readonly NetworkStream _stream;
        readonly SqliteConnection _db;
        int _packetSize = 4096;
        long _transaction;

        public Session(TcpClient client, string connectionString)
        {
            _client = client;
            _client.NoDelay = true;
            _stream = client.GetStream();
            _db = Open(connectionString);
        }

        /// <summary>
        /// A SQLite connection with the T-SQL functions the library calls.
        /// </summary>
        public static SqliteConnection Open(string connectionString)
        {
            SqliteConnection db = new SqliteConnection(connectionString);
            db.Open();
            db.CreateFunction("NEWID", () => Guid.NewGuid().ToString(), false);
            db.CreateFunction("GETDATE", () => TSql.FormatDate(DateTime.Now), false);
            db.CreateFunction("DATEADD", (string unit, long n, string date) => TSql.DateAdd(unit, n, date), false);
            using (SqliteCommand c = db.CreateCommand())
            {
                c.CommandText = "PRAGMA journal_mode = WAL; PRAGMA busy_timeout = 10000;";
                c.ExecuteNonQuery();
            }
            return db;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    TokenWriter w = new TokenWriter();
                    switch (type)
                    {
                        case PreLogin: WritePreLogin(w); break;
                        case Login7: WriteLogin(w, message); break;
                        case SqlBatch: Batch(w, message); break;
                        case Rpc: RemoteCall(w, message); break;
                        case TransactionManager: Transaction(w, message); break;
                        // Attention gets only its DONE reply. Each earlier request was answered in
                        // full before this one was read, so nothing is left to cancel, unlike SQL
                        // Server, which stops the running batch.
                        case Attention: w.Done(0xFD, DoneAttention, 0); break;
                        default: throw new InvalidDataException("unexpected TDS packet type " + type);
                    }
                    Send(w.ToArray());
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection closed: " + e.Message);
            }
            finally
            {
                _db.Dispose();
                _client.Close();
            }
        }

        byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(header, 8))
                    return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        void Send(byte[] data)
        {
            int offset = 0, packet = 1;
            do
            {
                int chunk = Math.Min(_packetSize - 8, data.Length - offset);
                bool last = offset + chunk >= data.Length;
                byte[] packetData = new byte[chunk + 8];
                byte[] header = { Reply, (byte)(last ? 1 : 0), (byte)((chunk + 8) >> 8), (byte)(chunk + 8), 0, 0, (byte)packet++, 0 };
                header.CopyTo(packetData, 0);
                Array.Copy(data, offset, packetData, 8, chunk);
                _stream.Write(packetData, 0, packetData.Length);
                offset += chunk;
            } while (offset < data.Length);
            _stream.Flush();
        }

        static void WritePreLogin(TokenWriter w)
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS, then the terminator.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0, 1, 2, 4 };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte(tokens[i]);
                w.UShortBE(offset);
                w.UShortBE(options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] o in options)
                w.Bytes(o);
        }

        /// <summary>
        /// The user name and password are never read, so any login succeeds, unlike SQL Server,
        /// which checks them. The database is reported as DolphinPlatform whatever the client
        /// named.
        /// </summary>
        void WriteLogin(TokenWriter w, byte[] login)
        {
            int requested = BitConverter.ToInt32(login, 8);
            string packetSize = (requested >= 512 && requested <= 32767 ? requested : 4096).ToString(CultureInfo.InvariantCulture);

            w.EnvChange(1, TokenWriter.BVarChar("DolphinPlatform"), TokenWriter.BVarChar("master"));
            // Latin1_General_CI_AS
            w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            w.EnvChange(4, TokenWriter.BVarChar(packetSize), TokenWriter.BVarChar("4096"));

            TokenWriter ack = new TokenWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bytes(TokenWriter.BVarChar("Microsoft SQL Server"));
            ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Byte(0xAD);
            w.UShort(ack.Length);
            w.Bytes(ack.ToArray());
            w.Done(0xFD, 0, 0);
            _packetSize = int.Parse(packetSize, CultureInfo.InvariantCulture);
        }

        static int SkipHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        void Batch(TokenWriter w, byte[] message)
        {
            int start = SkipHeaders(message);
            string text = Encoding.Unicode.GetString(message, start, message.Length - start);
            Execute(w, text, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
        }

        void RemoteCall(TokenWriter w, byte[] message)
        {
            TdsReader r = new TdsReader(message, SkipHeaders(message));
            int nameLength = r.UShort();
            string proc = nameLength == 0xFFFF ? "#" + r.UShort() : r.Chars(nameLength);
            r.UShort();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!r.End)
            {
                string name = r.Chars(r.Byte());
                r.Byte();
                parameters.Add(new KeyValuePair<string, object>(name, r.TypedValue()));
            }
            // Only sp_executesql is served, by name or by its ID 10. SQL Server runs any
            // procedure, but here any other one ends the connection.
            if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("only sp_executesql is served, not " + proc);

            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < parameters.Count; i++)
                values[parameters[i].Key] = parameters[i].Value;
            Execute(w, (string)parameters[0].Value, values, true);
        }

        void Transaction(TokenWriter w, byte[] message)
        {
            TdsReader r = new TdsReader(message, SkipHeaders(message));
            int request = r.UShort();
            byte[] old = new byte[9];
            old[0] = 8;
            BitConverter.GetBytes(_transaction).CopyTo(old, 1);
            byte[] none = { 0 };
            // Only begin, commit and rollback are served. Any other transaction request, such as a
            // save point, which SQL Server accepts, ends the connection here.
            if (request == 5)
            {
                Run("BEGIN");
                _transaction++;
                byte[] descriptor = new byte[9];
                descriptor[0] = 8;
                BitConverter.GetBytes(_transaction).CopyTo(descriptor, 1);
                w.EnvChange(8, descriptor, none);
            }
            else if (request == 7 || request == 8)
            {
                Run(request == 7 ? "COMMIT" : "ROLLBACK");
                w.EnvChange(request == 7 ? 9 : 10, none, old);
            }
            else
                throw new InvalidDataException("unexpected transaction request " + request);
            w.Done(0xFD, 0, 0);
        }

        void Run(string statement)
        {
            using (SqliteCommand c = _db.CreateCommand())
            {
                c.CommandText = statement;
                c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a batch and writes its results; a failing statement ends the batch with an ERROR
        /// token, and the stand-in logs the statement and its error.
        /// </summary>
        void Execute(TokenWriter w, string text, Dictionary<string, object> values, bool procedure)
        {
            byte done = procedure ? (byte)0xFF : (byte)0xFD;
            try
            {
                new TSql(_db, values, (reader) => WriteResult(w, reader, done)).RunBatch(text);
                if (procedure)
                {
                    w.Byte(0x79);
                    w.Int(0);
                    w.Done(0xFE, 0, 0);
                }
                else
                    w.Done(0xFD, 0, 0);
            }
            catch (Exception e) when (e is SqliteException || e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                Console.Error.WriteLine("error: " + e.Message + "\n  in: " + text);
                // The client gets SQLite's message text here, not the error SQL Server would
                // report.
                w.Error(e.Message);
                w.Done(procedure ? (byte)0xFE : (byte)0xFD, DoneError, 0);
            }
        }

        static void WriteResult(TokenWriter w, SqliteDataReader reader, byte done)
        {
            if (reader.FieldCount == 0)
            {
                w.Done(done, DoneMore | DoneCount, Math.Max(reader.RecordsAffected, 0));
                return;
            }

            // An expression has no declared type; its values decide it below.
            string[] declared = new string[reader.FieldCount];
            for (int i = 0; i < declared.Length; i++)
            {
                try { declared[i] = reader.GetDataTypeName(i); }
                catch (InvalidOperationException) { declared[i] = ""; }
            }
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }

            ColumnType[] columns = new ColumnType[declared.Length];
            for (int i = 0; i < columns.Length; i++)
                columns[i] = ColumnType.From(declared[i], rows, i);

            w.Byte(0x81);
            w.UShort(columns.Length);
            for (int i = 0; i < columns.Length; i++)
            {
                w.Int(0);
                w.UShort(0x0001 | 0x0008);
                columns[i].WriteTypeInfo(w);
                w.Bytes(TokenWriter.BVarChar(reader.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < columns.Length; i++)
                    columns[i].WriteValue(w, row[i]);
            }
            w.Done(done, DoneMore | DoneCount, rows.Count);
        }
    }
}
