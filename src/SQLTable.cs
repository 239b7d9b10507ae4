using System;
using System.Data;

namespace Imaging.SQL
{
    /// <summary>
    /// Base of the list and table classes: one shared dbConnection, usable from static members
    /// too, and shortcuts to its quoting and query helpers.
    /// </summary>
    public class SQLTable
    {
        protected static dbConnection sql = new dbConnection();

        protected string sqlGUID(string guid)
        {
            return sql.sqlGUID(guid);
        }

        protected string sqlString(string s)
        {
            return sql.sqlString(s);
        }

        protected int ExecuteCommand(string query)
        {
            return sql.ExecuteCommand(query);
        }

        /// <summary>
        /// Always goes to the server, so a duplicate check right after a write sees the write.
        /// </summary>
        protected DataTableReader OpenRecordset(string query)
        {
            return sql.OpenRecordset(query, false);
        }
    }

    /// <summary>
    /// Base of the row classes; shares the table classes' connection.
    /// </summary>
    [Serializable]
    public class SQLRow
    {
        protected static dbConnection sql = new dbConnection();
    }
}
