/*
 * Reads and writes rows of the ApplicationOptions table and keeps a matching in-memory list. Load
 * rebuilds the list from a SELECT. Insert, Update and Delete by index each send one SQL statement,
 * and they change the list only when the statement reports at least one affected row. Indexes
 * given to Update and Delete are positions in Rows, so they hold only for the list as last loaded
 * or as changed through this same instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Imaging.SQL
{
    public class dbApplicationOptions : SQLTable
    {
        /// <summary>
        /// Cached rows in the order of the last Load, with rows added by Insert appended at the
        /// end.
        /// </summary>
        private List<dbApplicationOption> _rows;

        public dbApplicationOptions()
        {
            _rows = new List<dbApplicationOption>();
        }

        public dbApplicationOptions(string where, string orderby)
        {
            _rows = new List<dbApplicationOption>();
            this.Load(where, orderby);
        }

        /// <summary>
        /// where and orderby are raw SQL clauses appended after the FROM clause, so callers pass
        /// whole clauses such as "WHERE aoKey = 'AQDefaultLib'". An empty orderby sorts by aoKey.
        /// Returns true in every case, even when the reader is null and the list is left empty.
        /// </summary>
        public bool Load(string where, string orderby)
        {
            _rows.Clear();

            string strSQL = "SELECT aoID, aoKey, aoValue, aoStatus, aoDescription FROM ApplicationOptions";

            if (where.Length > 0)
                strSQL = strSQL + " " + where;

            if (orderby.Length > 0)
            {
                strSQL = strSQL + " " + orderby;
            }
            else
            {
                strSQL = strSQL + " ORDER BY aoKey";
            }

            System.Data.DataTableReader reader;

            reader = sql.OpenRecordset(strSQL, false);

            if (reader != null)
            {
                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        // aoID is read as a GUID and kept in its string form. NULL text columns
                        // become "" and a NULL status becomes 0; a non-null status is read as a
                        // byte.
                        string strID = reader.GetGuid(0).ToString();
                        string strKey = (reader.IsDBNull(1) ? "" : reader.GetString(1));
                        string strValue = (reader.IsDBNull(2) ? "" : reader.GetString(2));
                        int intStatus = (reader.IsDBNull(3) ? 0 : reader.GetByte(3));
                        string strDescription = (reader.IsDBNull(4) ? "" : reader.GetString(4));

                        dbApplicationOption newOption = new dbApplicationOption(strID, strKey, strValue, intStatus, strDescription);
                        _rows.Add(newOption);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false for an empty key, for a key already in the table, or when the lookup
        /// reader is null, so this method never adds a second row for an existing key. On success
        /// the new GUID is written back into newRow.ID and that same object is appended to Rows.
        /// </summary>
        public bool Insert(dbApplicationOption newRow)
        {

            if (newRow.Key == "")
                return false;

            string strSQL = "SELECT * FROM ApplicationOptions WHERE aoKey = " + sql.sqlString(newRow.Key);

            System.Data.DataTableReader reader;

            reader = sql.OpenRecordset(strSQL, false);

            if (reader == null || reader.HasRows == true)
                return false;

            string newID;

            newID = Guid.NewGuid().ToString();

            strSQL = "INSERT INTO ApplicationOptions (aoID, aoKey, aoValue, aoStatus, aoDescription) ";
            strSQL = strSQL + "VALUES (" + sql.sqlGUID(newID);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Key);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Value);
            // Status goes into the statement as a bare number, not through sql.sqlString.
            strSQL = strSQL + ", " + newRow.Status.ToString();
            strSQL = strSQL + ", " + sql.sqlString(newRow.Description);
            strSQL = strSQL + ")";

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                newRow.ID = newID;
                _rows.Add(newRow);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Value, Status and Description are written. The key must match the cached row's key
        /// ignoring case, so renaming an option this way returns false. For example, a cached
        /// "AQDefaultLib" with a new key "aqdefaultlib" passes. The row is found by the cached ID,
        /// not by newRow.ID, which may be empty.
        /// </summary>
        public bool Update(int index, dbApplicationOption newRow)
        {
            if (index >= _rows.Count)
                return false;

            if (_rows[index].Key.ToLower() != newRow.Key.ToLower())
                return false;

            string strSQL = "UPDATE ApplicationOptions SET aoValue = " + sql.sqlString(newRow.Value);
            strSQL = strSQL + ", aoStatus = " + newRow.Status.ToString();
            strSQL = strSQL + ", aoDescription = " + sql.sqlString(newRow.Description);
            strSQL = strSQL + " WHERE aoID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows[index].Value = newRow.Value;
                _rows[index].Status = newRow.Status;
                _rows[index].Description = newRow.Description;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes by the cached row's ID and removes the list entry only after the database
        /// reports a deleted row. Entries after it then move down one index.
        /// </summary>
        public bool Delete(int index)
        {
            if (index >= _rows.Count)
                return false;

            string strSQL = "DELETE FROM ApplicationOptions WHERE aoID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes every row with this key straight in the database and leaves Rows unchanged, so
        /// an already loaded list can still hold the removed option.
        /// </summary>
        public bool Delete(string key)
        {
            string strSQL = "DELETE FROM ApplicationOptions WHERE aoKey = " + sql.sqlString(key);

            if (sql.ExecuteCommand(strSQL) > 0)
                return true;

            return false;
        }

        public List<dbApplicationOption> Rows
        {
            get { return _rows; }
        }

    }
}
