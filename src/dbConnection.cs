/*
 * Handles SQL Server access: builds the connection string, runs queries and commands, and quotes
 * values for inline SQL. Each query or command method calls ConstructConnectionString. That method
 * gets the user ID and password from native calls into doldpdat.dll and merges them with server
 * and catalog settings, or with an override template from dolphin.ini. OpenRecordset fills a
 * DataSet, and its unparameterized form stores the DataSet in a static cache that all instances
 * share; the constructor creates this cache and ClearCache empties it. Failures are shown in a
 * message box, except in ExecuteSilent, which writes them to the console.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System.IO;

namespace Imaging.SQL
{
    [Serializable()]
    public class dbConnection
    {
        /// <summary>
        /// Each native call writes its text into strOut, a buffer whose capacity is passed as
        /// nSize; ConstructConnectionString uses GetSecDate and GetDays.
        /// </summary>
        [DllImport("doldpdat.dll", EntryPoint = "?GetDays@@YAHPAD0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int GetDays([MarshalAs(UnmanagedType.LPStr)]string strIn, StringBuilder strOut, int nSize);

        [DllImport("doldpdat.dll", EntryPoint = "?GetMainDate@@YAHPAD0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int GetMainDate([MarshalAs(UnmanagedType.LPStr)]string strIn, StringBuilder strOut, int nSize);

        [DllImport("doldpdat.dll", EntryPoint = "?GetMins@@YAHPAD0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int GetMins([MarshalAs(UnmanagedType.LPStr)]string strIn, StringBuilder strOut, int nSize);

        [DllImport("doldpdat.dll", EntryPoint = "?GetSecDate@@YAHPAD0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int GetSecDate([MarshalAs(UnmanagedType.LPStr)]string strIn, StringBuilder strOut, int nSize);


        /// <summary>
        /// Windows call that gives the remote name behind a mapped local drive such as "Z:"; it
        /// returns 0 on success, and length is the buffer size in characters.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)]string localName, [MarshalAs(UnmanagedType.LPTStr)]StringBuilder remoteName, ref int length);


        /// <summary>
        /// ConstructConnectionString clears this flag when either credential comes back blank, and
        /// nothing sets it back to true, so a single blank read makes IsValidDpDat return false for
        /// this instance from then on.
        /// </summary>
        private bool IsCredentialsValid = true;

        /// <summary>
        /// Read on every connection-string build for the override, timeout and extra-parameter
        /// settings.
        /// </summary>
        private static IniClass _ini = new IniClass("dolphin.ini");
        // cache queries for image retrieval
        /// <summary>
        /// Static and shared across every instance, with no locking and no limit on its size; the
        /// key is the exact SQL text.
        /// </summary>
        private static Dictionary<string, DataSet> _queries = null;
        
        // constructor
        public dbConnection()
        {
            // The first instance creates the cache and it lasts for the whole process, so
            // ClearCache requires that some dbConnection has been constructed first.
            if (_queries == null)
                _queries = new Dictionary<string, DataSet>();
        }


       

        /// <summary>
        /// Null, empty, or the all-zero GUID text gives the literal NULL; otherwise the value is
        /// wrapped in single quotes where missing, so "abc" becomes "'abc'" and "'abc'" stays as it
        /// is.
        /// </summary>
        public string sqlGUID(string guid)
        {
            if (!(guid != null && guid.Length > 0 && guid != System.Guid.Empty.ToString()))
                return "NULL";
            if (!guid.StartsWith("'"))
                guid = "'" + guid;
            if (!guid.EndsWith("'"))
                guid += "'";

            return guid;

        }
        public string sqlGUID(System.Guid guid)
        {
            return sqlGUID(guid.ToString());
        }

        /// <summary>
        /// Null gives NULL. Otherwise one pair of surrounding quotes is stripped, inner quotes are
        /// doubled and the result is quoted again: O'Brien becomes 'O''Brien' and 'x' stays 'x'. A
        /// lone "'" is too short to strip and becomes four quotes.
        /// </summary>
        public string sqlString(string s)
        {
            if (s == null)
                return "NULL";

            if (s.Length > 1 && s.StartsWith("'") && s.EndsWith("'"))
            {
                s = s.Remove(s.Length - 1, 1);
                s = s.Remove(0, 1);
            }
            s = s.Replace("'", "''");
            return "'" + s + "'";
        }

        /// <summary>
        /// Returns an unopened connection; the caller opens and closes it.
        /// </summary>
        public SqlConnection GetConnection(string connect)
        {
            
            return new SqlConnection(connect);
        }
               
        public static void ClearCache()
        {
            _queries.Clear(); 
        }

        /// <summary>
        /// Returns true only when dp.dat exists in the working folder or its dpdat subfolder and
        /// both credentials are non-blank. The connection is created but never opened, so this does
        /// not test whether the server can be reached.
        /// </summary>
        public bool IsValidDpDat()
        {
            if(!File.Exists(DolphinSettings.WorkingFolder + "\\dpdat\\dp.dat") && (!File.Exists(DolphinSettings.WorkingFolder + "\\dp.dat")))
                return false;                
            
            string connection = ConstructConnectionString();
            if (IsCredentialsValid == false)
                return false;
            SqlConnection c = new SqlConnection(connection);    
            if (c == null)
                return false;
            
            c.Close();
            c.Dispose();
            return true;

        }

        private string ConstructConnectionString()
        {

            string sec_date;
            string days;

            // A blank result from either call marks the credentials invalid, but the connection
            // string is still built with the blank value.
            string key = "-sdws";
            StringBuilder sb = new StringBuilder(512);
            GetSecDate(key, sb, 512);
            sec_date = sb.ToString();
            if (sec_date.Trim() == "")
                IsCredentialsValid = false;

            key = "-qdknb";
            sb = new StringBuilder(512);
            GetDays(key, sb, 512);
            days = sb.ToString();
            if (days.Trim() == "")
                IsCredentialsValid = false;


            //Retrieve Server, Default Initial Catalog
            string server = DolphinSettings.SQLServer;
            // An override string replaces the whole format, and only its {server}, {database},
            // {userid} and {password} placeholders are filled in; the SQLTimeout setting applies
            // only to the built string.
            string dolphinDefaultInitialCatalog = DolphinSettings.SQLInitialCatalog;
            //Connection String Override
            string connectionString = _ini.IniReadValue("Environment", "OverrideConnectionString", "");
            //Connection Timeout Override
            string connectionTimeoutOverride = _ini.IniReadValue("Environment", "SQLTimeout", "10");
            //Additional Connection String paramater            
            string additionalConnectionString = _ini.IniReadValue("Environment", "AddlConnString", "");
            
            //if no overrided connection is available, use the specification from above;
            if (string.IsNullOrEmpty(connectionString))
                connectionString = "Data Source=" + server + ";" +
                                    "Initial Catalog=" + dolphinDefaultInitialCatalog + ";" +
                                    "Connect Timeout=" + connectionTimeoutOverride + ";" +
                                    "UID=" + sec_date + ";" +
                                    "PWD=" + days + ";";
            else
                connectionString = connectionString.Replace("{server}", server)
                        .Replace("{database}", dolphinDefaultInitialCatalog)
                        .Replace("{userid}", sec_date).
                        Replace("{password}", days);

            // AddlConnString is appended once, in either format.
            connectionString += additionalConnectionString;

            // For server S and catalog C with no override, the result is "Data Source=S;Initial
            // Catalog=C;Connect Timeout=10;UID=…;PWD=…;" followed by any extra parameters.
            return connectionString;
        }

        /// <summary>
        /// With cachedResult true, a cache hit on the exact SQL text returns a new reader over the
        /// stored DataSet without contacting the server, or null if that DataSet has no tables.
        /// Otherwise the query runs, and its DataSet replaces any cached one even when cachedResult
        /// is false, so a later cached call sees this latest result.
        /// </summary>
        public DataTableReader OpenRecordset(string sql, bool cachedResult)
        {
            DataSet ds = null;
            DataTableReader r = null;

            if (cachedResult && _queries.TryGetValue(sql, out ds))
            {
                if (ds.Tables != null && ds.Tables.Count > 0)
                    r = ds.CreateDataReader();
                return r;
            }
            

            string connection_string = ConstructConnectionString();
           
            SqlDataAdapter cmd = new SqlDataAdapter(sql, connection_string);
            try
            {
                // The query gets 120 seconds before it times out.
                cmd.SelectCommand.CommandTimeout = 120;
                ds = new DataSet();
                cmd.Fill(ds);

                // Fill has read every result set, and the reader starts at the first table, as a
                // cache hit does.
                if (ds.Tables != null && ds.Tables.Count > 0)
                {
                    r = ds.CreateDataReader();
                }


                // Remove comes before Add so that an existing entry is replaced, since Add alone
                // throws on a duplicate key.
                _queries.Remove(sql);
                _queries.Add(sql, ds);

            }
            catch (Exception e)
            {
                // On failure the user sees the message and the caller gets null, which is the same
                // result as a query that returned no tables.
                MessageBox.Show(e.Message);
                r = null;
            }
            finally
            {
                cmd.Dispose();
            }
            return r;
        }

        /// <summary>
        /// Parameterized form: its results are never read from or written to the cache. Each
        /// dbQueryParameter becomes a SqlParameter with its name, type and value.
        /// </summary>
        public DataTableReader OpenRecordset(string sql, dbQueryParameters parameters)
        {
            DataSet ds = null;
            DataTableReader r = null;

            string connection_string = ConstructConnectionString();
    

            SqlDataAdapter cmd = new SqlDataAdapter(sql, connection_string);
            try
            {
                cmd.SelectCommand.CommandTimeout = 120;

                if (parameters != null)
                {
                    foreach (dbQueryParameter param in parameters)
                    {
                        SqlParameter p = new SqlParameter(param.Parameter, param.Type);                            
                        p.Value = param.Value;                            
                        cmd.SelectCommand.Parameters.Add(p);
                    }
                }

                ds = new DataSet();
                cmd.Fill(ds);

                if (ds.Tables != null && ds.Tables.Count > 0)
                    r = ds.CreateDataReader();
                    
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                r = null;
            }
            finally
            {
                cmd.Dispose();
            }

            return r;
        }

        /// <summary>
        /// These overloads pass no parameters, or a timeout of -1, or both; the full form turns -1
        /// into 120 seconds.
        /// </summary>
        public int ExecuteCommand(string sql)
        {
            return ExecuteCommand(sql, null, -1);
        }

        public int ExecuteCommand(string sql, int commandTimeout)
        {
            return ExecuteCommand(sql, null, commandTimeout);
        }
        public int ExecuteCommand(string sql, dbQueryParameters parameters)
        {
            return ExecuteCommand(sql, parameters, -1);
        }
        /// <summary>
        /// Runs the SQL inside a transaction and returns 1 after a commit or 0 after any failure,
        /// whatever the number of rows affected. On failure it rolls back if the transaction had
        /// begun, then shows the message.
        /// </summary>
        public int ExecuteCommand(string sql, dbQueryParameters parameters, int commandTimeout)
        {
            string connection_string = ConstructConnectionString();            

            SqlDataAdapter cmd = new SqlDataAdapter(sql, connection_string);

            SqlConnection con = null;
            SqlTransaction transaction = null;
            int result = 0;
            try
            {
                con = GetConnection(connection_string);
                SqlCommand command = new SqlCommand(sql, con);
                // Any negative timeout means the 120-second default; 0 is passed through, and
                // SqlCommand treats 0 as no limit.
                if (commandTimeout < 0)
                    commandTimeout = 120;

                command.CommandTimeout = commandTimeout;

                con.Open();
                transaction = con.BeginTransaction();
                command.Transaction = transaction;

                if (parameters != null)
                {
                    foreach (dbQueryParameter param in parameters)
                    {
                        SqlParameter p = new SqlParameter(param.Parameter, param.Type);
                        p.Value = param.Value;
                        command.Parameters.Add(p);
                    }
                }

                command.ExecuteNonQuery();
                result = 1;
                transaction.Commit();
            }
            catch (Exception e)
            {
                if( transaction != null)
                    transaction.Rollback();
                MessageBox.Show(e.Message);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }

            return result;
        }

        /// <summary>
        /// Works like ExecuteCommand but with no transaction and no parameters; errors go only to
        /// the console, and the method then returns false.
        /// </summary>
        public bool ExecuteSilent(string sql)
        {
            string connection_string = ConstructConnectionString();

            SqlDataAdapter cmd = new SqlDataAdapter(sql, connection_string);

            SqlConnection con = null;
            bool success = false;
            try
            {
                con = GetConnection(connection_string);

                SqlCommand command = new SqlCommand(sql, con);
                command.CommandTimeout = 120;

                con.Open();
                command.ExecuteNonQuery();
                success = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }           

            return success;
        }

        /// <summary>
        /// Returns the first column of the first row, null when the query yields no rows, or a
        /// boxed int 0 after an error.
        /// </summary>
        public object ExecuteScalar(string sql, dbQueryParameters parameters)
        {
            object result = 0;

            string connection_string = ConstructConnectionString();            

            SqlDataAdapter cmd = new SqlDataAdapter(sql, connection_string);

            SqlConnection con = null;
            try
            {
                con = GetConnection(connection_string);

                SqlCommand command = new SqlCommand(sql, con);
                command.CommandTimeout = 120;

                con.Open();
                if (parameters != null)
                {
                    foreach (dbQueryParameter param in parameters)
                    {
                        SqlParameter p = new SqlParameter(param.Parameter, param.Type);
                        p.Value = param.Value;
                        command.Parameters.Add(p);
                    }
                }

                result = command.ExecuteScalar();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
            

            return result;
        }
        

        /// <summary>
        /// Converts a path on a mapped drive into its network form: for "Z:\img\a.jpg", with Z:
        /// mapped to share R, it returns R combined with "img\a.jpg". A path without a letter-colon
        /// prefix, a path of three characters or fewer, or a drive the call cannot resolve comes
        /// back unchanged.
        /// </summary>
        public static string GetUNCPath(string originalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            int size = sb.Capacity;

            // look for the {LETTER}: combination ...
            if (originalPath.Length > 2 && originalPath[1] == ':')
            {
                // don't use char.IsLetter here - as that can be misleading
                // the only valid drive letters are a-z && A-Z.
                char c = originalPath[0];
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    int error = WNetGetConnection(originalPath.Substring(0, 2), sb, ref size);
                    if (error == 0)
                    {
                        // GetFullPath normalizes the path before the root is cut off, leaving only
                        // the part below the drive.
                        string path = Path.GetFullPath(originalPath)
                            .Substring(Path.GetPathRoot(originalPath).Length);
                        return Path.Combine(sb.ToString().TrimEnd(), path);
                    }
                }
            }

            return originalPath;
        }
    }
}
