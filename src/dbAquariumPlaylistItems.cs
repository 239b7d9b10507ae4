/*
 * Loads the rows of AquariumPlaylistItems that match a caller's WHERE and ORDER BY text into a
 * list, where English text stands in for blank locale text. Update writes one listed item back
 * through that item's own SaveToDB, and touches the list only after the write succeeds.
 */
using System.Collections.Generic;

namespace Imaging.SQL
{
    /// <summary>
    /// Table wrapper for AquariumPlaylistItems, aliased API in its SELECT so that callers can
    /// write "WHERE API.presID = ...".
    /// </summary>
    public class dbAquariumPlaylistItems : SQLTable
    {
        private List<dbAquariumPlaylistItem> _rows;

        public dbAquariumPlaylistItems(string where, string orderby)
            : this(where, orderby, null)
        {
        }

        /// <summary>
        /// Loads at once. where and orderby must not be null, since Load reads their Length; empty
        /// strings mean no filter and ordering by plitemIndex.
        /// </summary>
        public dbAquariumPlaylistItems(string where, string orderby, dbQueryParameters parameters)
        {
            _rows = new List<dbAquariumPlaylistItem>();
            this.Load(where, orderby, parameters);
        }

        /// <summary>
        /// A blank text in the current locale falls back to the English column.
        /// </summary>
        public bool Load(string where, string orderby, dbQueryParameters parameters)
        {
            _rows.Clear();

            string locale = DolphinSettings.GetLocaleColumnID();
            // Columns 0 to 10 fill the item. Columns 11 and 12 are the English description and
            // keywords, read only as the fallback below.
            string strSQL = "SELECT API.plitemID, API.playlistID, API.plitemDescription" + locale + ", API.plitemKeywords" + locale +
                            ", API.plitemIndex, API.presID, API.plitemFilename, API.langID, API.plitemIsEdited, API.plitemEditStart, API.plitemEditEnd" +
                            ", API.plitemDescription, API.plitemKeywords FROM AquariumPlaylistItems API";

            // The text is appended as it stands, so it must start with WHERE and may use the API
            // alias.
            if (where.Length > 0)
                strSQL = strSQL + " " + where;

            if (orderby.Length > 0)
                strSQL = strSQL + " " + orderby;
            else
                strSQL = strSQL + " ORDER BY API.plitemIndex";

            System.Data.DataTableReader reader = sql.OpenRecordset(strSQL, parameters);

            if (reader != null)
            {
                while (reader.Read())
                {
                    string description = reader.IsDBNull(2) ? "" : reader.GetString(2);
                    if (description.Trim().Length == 0)
                        description = reader.IsDBNull(11) ? "" : reader.GetString(11);
                    string keywords = reader.IsDBNull(3) ? "" : reader.GetString(3);
                    if (keywords.Trim().Length == 0)
                        keywords = reader.IsDBNull(12) ? "" : reader.GetString(12);

                    // plitemID is read without a NULL check. NULL GUIDs and texts become "", and a
                    // NULL index or edit point becomes -1.
                    _rows.Add(new dbAquariumPlaylistItem(reader.GetGuid(0).ToString(),
                        reader.IsDBNull(1) ? "" : reader.GetGuid(1).ToString(),
                        description, keywords,
                        reader.IsDBNull(4) ? -1 : reader.GetInt32(4),
                        reader.IsDBNull(5) ? "" : reader.GetGuid(5).ToString(),
                        reader.IsDBNull(6) ? "" : reader.GetString(6),
                        reader.IsDBNull(7) ? "" : reader.GetGuid(7).ToString(),
                        !reader.IsDBNull(8) && reader.GetByte(8) != 0,
                        reader.IsDBNull(9) ? -1 : reader.GetInt64(9),
                        reader.IsDBNull(10) ? -1 : reader.GetInt64(10)));
                }
            }

            return true;
        }

        /// <summary>
        /// Writes newRow to the row of the item at index; the list holds the new values after.
        /// </summary>
        public bool Update(int index, dbAquariumPlaylistItem newRow)
        {
            if (index >= _rows.Count)
                return false;

            // Saving a copy leaves the caller's newRow untouched. The listed row's ID replaces
            // newRow's own, so the write goes to the row at index whatever ID newRow holds.
            dbAquariumPlaylistItem row = new dbAquariumPlaylistItem(newRow);
            row.ID = _rows[index].ID;
            if (!row.SaveToDB())
                return false;

            // A failed write returned above, leaving the list as it was.
            _rows[index] = row;
            return true;
        }

        public List<dbAquariumPlaylistItem> Rows
        {
            get { return _rows; }
        }
    }
}
