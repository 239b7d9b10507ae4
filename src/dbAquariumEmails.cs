/*
 * Reads and writes rows of the AquariumEmail table and keeps a matching list of dbAquariumEmail
 * objects. Load fills the list from a SELECT. Insert, Update and Delete by index each run one
 * statement and change the list only when the database reports an affected row. AquariumEmail
 * builds this with empty where and orderby, then uses position 0 for every later Update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Imaging.SQL
{
    public class dbAquariumEmails : SQLTable
    {
        /// <summary>
        /// Cached rows in the order of the last Load, with inserted rows appended at the end.
        /// </summary>
        private List<dbAquariumEmail> _rows;

        public dbAquariumEmails()
        {
            _rows = new List<dbAquariumEmail>();
        }

        public dbAquariumEmails(string where, string orderby)
        {
            _rows = new List<dbAquariumEmail>();
            this.Load(where, orderby);
        }

        /// <summary>
        /// where and orderby are appended as raw SQL clauses, and an empty orderby sorts by
        /// emailDescription. Returns true in every case, even when the reader is null and the list
        /// stays empty.
        /// </summary>
        public bool Load(string where, string orderby)
        {
            _rows.Clear();

            string strSQL = "SELECT emailID, emailDescription, emailHeader, emailFooter, emailSubject FROM AquariumEmail";

            if (where.Length > 0)
                strSQL = strSQL + " " + where;

            if (orderby.Length > 0)
            {
                strSQL = strSQL + " " + orderby;
            }
            else
            {
                strSQL = strSQL + " ORDER BY emailDescription";
            }

            System.Data.DataTableReader reader;

            reader = sql.OpenRecordset(strSQL, false);

            if (reader != null)
            {
                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        // emailID is read as a GUID and kept as a string. Each NULL text column
                        // becomes "", so loaded rows never hold null strings, unlike rows from the
                        // parameterless constructor.
                        string strID = reader.GetGuid(0).ToString();
                        string strDescription = (reader.IsDBNull(1) ? "" : reader.GetString(1));
                        string strHeader = (reader.IsDBNull(2) ? "" : reader.GetString(2));
                        string strFooter = (reader.IsDBNull(3) ? "" : reader.GetString(3));
                        string strSubject = (reader.IsDBNull(4) ? "" : reader.GetString(4));

                        dbAquariumEmail newEmail = new dbAquariumEmail(strID, strDescription, strHeader, strFooter, strSubject);
                        _rows.Add(newEmail);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// No check for duplicates: each call adds a new row with a fresh GUID. On success that
        /// GUID is written into newRow.ID and the same object is appended to Rows, so later changes
        /// to newRow show up in the list.
        /// </summary>
        public bool Insert(dbAquariumEmail newRow)
        {
            string newID;
            string strSQL;

            newID = Guid.NewGuid().ToString();

            strSQL = "INSERT INTO AquariumEmail (emailID, emailDescription, emailHeader, emailFooter, emailSubject) ";
            strSQL = strSQL + "VALUES (" + sql.sqlGUID(newID);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Description);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Header);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Footer);
            strSQL = strSQL + ", " + sql.sqlString(newRow.Subject);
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
        /// Writes all four text fields over the row found by the cached ID and copies them into the
        /// cached object only after the database reports an update. newRow may be the cached object
        /// itself, as AquariumEmail passes it.
        /// </summary>
        public bool Update(int index, dbAquariumEmail newRow)
        {
            if (index >= _rows.Count)
                return false;

            string strSQL = "UPDATE AquariumEmail SET emailDescription = " + sql.sqlString(newRow.Description);
            strSQL = strSQL + ", emailHeader = " + sql.sqlString(newRow.Header);
            strSQL = strSQL + ", emailFooter = " + sql.sqlString(newRow.Footer);
            strSQL = strSQL + ", emailSubject = " + sql.sqlString(newRow.Subject);
            strSQL = strSQL + " WHERE emailID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows[index].Description = newRow.Description;
                _rows[index].Header = newRow.Header;
                _rows[index].Footer = newRow.Footer;
                _rows[index].Subject = newRow.Subject;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the row by its cached ID. The list entry goes only when the database reports a
        /// deletion, and the entries after it move down one index.
        /// </summary>
        public bool Delete(int index)
        {
            if (index >= _rows.Count)
                return false;

            string strSQL = "DELETE FROM AquariumEmail WHERE emailID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes by the given ID straight in the database and leaves Rows unchanged.
        /// </summary>
        public bool Delete(string id)
        {
            string strSQL = "DELETE FROM AquariumEmail WHERE emailID = " + sql.sqlGUID(id);

            if (sql.ExecuteCommand(strSQL) > 0)
                return true;

            return false;
        }

        public List<dbAquariumEmail> Rows
        {
            get { return _rows; }
        }
    }
}
