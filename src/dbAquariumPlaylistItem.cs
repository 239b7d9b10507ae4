/*
 * Carries one playlist item between code and its AquariumPlaylistItems row. Load reads through
 * dbAquariumPlaylistItems filtered by ID and copies the single match in with CopyFrom. SaveToDB
 * writes every field back with a parameterised UPDATE keyed by ID, so it only changes a row that
 * already exists. Both use the current locale's text columns.
 */
using System;
using System.Data;

namespace Imaging.SQL
{
    /// <summary>
    /// Row of AquariumPlaylistItems: one entry of a stored playlist, whose description, keywords,
    /// language and edit points override the presentation's.
    /// </summary>
    [Serializable]
    public class dbAquariumPlaylistItem : SQLRow
    {
        public string ID { get; set; }
        public string PlaylistID { get; set; }
        public string Description { get; set; }
        public string Keywords { get; set; }
        public int Index { get; set; }
        public string PresentationID { get; set; }
        public string Filename { get; set; }
        public string LangID { get; set; }
        public bool IsEdited { get; set; }
        public Int64 EditStart { get; set; }
        public Int64 EditEnd { get; set; }

        /// <summary>
        /// A blank item has empty texts and IDs, is not edited, and has -1 for the index and both
        /// edit points. These are the same values dbAquariumPlaylistItems uses for NULL columns.
        /// </summary>
        public dbAquariumPlaylistItem()
            : this("", "", "", "", -1, "", "", "", false, -1, -1)
        {
        }

        public dbAquariumPlaylistItem(string id, string playlistID, string description, string keywords, int index, string presID,
                                      string filename, string langID, bool isEdited, Int64 editStart, Int64 editEnd)
        {
            ID = id;
            PlaylistID = playlistID;
            Description = description;
            Keywords = keywords;
            Index = index;
            PresentationID = presID;
            Filename = filename;
            LangID = langID;
            IsEdited = isEdited;
            EditStart = editStart;
            EditEnd = editEnd;
        }

        public dbAquariumPlaylistItem(dbAquariumPlaylistItem copy)
        {
            CopyFrom(copy);
        }

        private void CopyFrom(dbAquariumPlaylistItem row)
        {
            ID = row.ID;
            PlaylistID = row.PlaylistID;
            Description = row.Description;
            Keywords = row.Keywords;
            Index = row.Index;
            PresentationID = row.PresentationID;
            Filename = row.Filename;
            LangID = row.LangID;
            IsEdited = row.IsEdited;
            EditStart = row.EditStart;
            EditEnd = row.EditEnd;
        }

        /// <summary>
        /// Succeeds only when exactly one item has the ID; otherwise this instance is unchanged.
        /// </summary>
        public bool Load(Guid id)
        {
            dbQueryParameters parameters = new dbQueryParameters();
            parameters.Add("@plitemID", SqlDbType.UniqueIdentifier, id);
            // The filter relies on the API alias that dbAquariumPlaylistItems gives the table in
            // its SELECT. The ID goes as a parameter rather than as text in the query.
            dbAquariumPlaylistItems items = new dbAquariumPlaylistItems("WHERE API.plitemID = @plitemID", "", parameters);
            if (items.Rows.Count != 1)
                return false;

            CopyFrom(items.Rows[0]);
            return true;
        }

        /// <summary>
        /// Writes every field to the item's row; the texts go to the current locale's columns.
        /// </summary>
        public bool SaveToDB()
        {
            // The description and keywords columns carry the current locale's suffix. When the
            // locale text was blank on reading, dbAquariumPlaylistItems filled it from the English
            // column, so saving writes that English text into the locale column.
            string locale = DolphinSettings.GetLocaleColumnID();
            string query = "UPDATE AquariumPlaylistItems SET playlistID = @playlistID, plitemDescription" + locale + " = @description" +
                           ", plitemKeywords" + locale + " = @keywords, plitemIndex = @index, presID = @presID, plitemFilename = @filename" +
                           ", langID = @langID, plitemIsEdited = @isEdited, plitemEditStart = @editStart, plitemEditEnd = @editEnd" +
                           " WHERE plitemID = @plitemID";

            dbQueryParameters parameters = new dbQueryParameters();
            // AddGuid sends an empty ID as NULL, so an item with no playlist, presentation or
            // language stores NULL there.
            parameters.AddGuid("@playlistID", PlaylistID);
            parameters.Add("@description", SqlDbType.NVarChar, Description);
            parameters.Add("@keywords", SqlDbType.NVarChar, Keywords);
            parameters.Add("@index", SqlDbType.Int, Index);
            parameters.AddGuid("@presID", PresentationID);
            parameters.Add("@filename", SqlDbType.NVarChar, Filename);
            parameters.AddGuid("@langID", LangID);
            // The flag is stored as 1 or 0; reading treats any non-zero byte as set.
            parameters.Add("@isEdited", SqlDbType.TinyInt, IsEdited ? 1 : 0);
            parameters.Add("@editStart", SqlDbType.BigInt, EditStart);
            parameters.Add("@editEnd", SqlDbType.BigInt, EditEnd);
            // An empty ID becomes NULL, and WHERE plitemID = NULL matches no row, so SaveToDB then
            // returns false.
            parameters.AddGuid("@plitemID", ID);

            return sql.ExecuteCommand(query, parameters) > 0;
        }
    }
}
