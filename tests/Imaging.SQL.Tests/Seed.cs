/*
 * Writes test rows with raw SQL. Insert puts a new GUID in the first column and returns it, so
 * tests can link rows by ID. The diagnosis, treatment, presentation, playlist and item helpers
 * build on Insert with fixed defaults, which tests override through SetPres or direct updates.
 * Names reduces loaded lists to their names for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Imaging.SQL.Tests
{
    /// <summary>
    /// Rows written straight into the stand-in's tables, for the library to read.
    /// </summary>
    public static class Seed
    {
        /// <summary>
        /// Empties the tables the presentation and play log tests read. AquariumCaptions, Employees
        /// and Patients are cleared by the tests that use them.
        /// </summary>
        public static void Reset()
        {
            Db.Clear("AquariumDiagnosis", "AquariumTreatment", "AquariumDiagTreatment", "AquariumDiagPresentation",
                     "AquariumTreatPresentation", "AquariumPresentation", "AquariumPlaylists", "AquariumPlaylistItems",
                     "AquariumShares", "DatabaseLog", "ApplicationOptions");
        }

        /// <summary>
        /// columns must list the ID column first, since the new GUID is placed ahead of values.
        /// </summary>
        static string Insert(string table, string columns, string values)
        {
            string id = Guid.NewGuid().ToString();
            Db.Exec("INSERT INTO " + table + " (" + columns + ") VALUES ('" + id + "', " + values + ")");
            return id;
        }

        static string Text(string s)
        {
            // Every name, keyword and description the inserts write goes through here, including
            // the null defaults of Item.
            return Db.Sql.sqlString(s);
        }

        public static string Diag(string name, bool external = true, int order = 0)
        {
            return Insert("AquariumDiagnosis", "diagID, diagName, diagExternal, diagOrder", Text(name) + ", " + (external ? 1 : 0) + ", " + order);
        }

        public static string Treat(string name, bool external = true)
        {
            return Insert("AquariumTreatment", "treatID, treatName, treatExternal", Text(name) + ", " + (external ? 1 : 0));
        }

        /// <summary>
        /// An external presentation added now, neither hidden nor a patient image.
        /// </summary>
        public static string Pres(string name, string keywords = "")
        {
            // After the two text fields come movie 'm.mp4', empty thumb and image names, and index
            // 0. External is 1; manufacturer, hidden, presDolphinImage, sound, caption, edited and
            // favourite are all 0.
            return Insert("AquariumPresentation", "presID, presDescription, presKeywords, presMovieFile, presThumbFile, presImageFile, presIndex, " +
                          "presExternal, presManufacturer, presHidden, presDolphinImage, presHasSound, presHasCaption, presIsEdited, presIsFavorite, presDateAdded",
                          Text(name) + ", " + Text(keywords) + ", 'm.mp4', '', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, GETDATE()");
        }

        public static void SetPres(string presID, string assignments)
        {
            // assignments is raw SQL such as "presHidden = 1", copied into the SET clause.
            Db.Exec("UPDATE AquariumPresentation SET " + assignments + " WHERE presID = '" + presID + "'");
        }

        public static void DiagTreat(string diagID, string treatID)
        {
            // This link table has no ID column, so Insert is not used.
            Db.Exec("INSERT INTO AquariumDiagTreatment (diagID, treatID) VALUES ('" + diagID + "', '" + treatID + "')");
        }

        public static void DiagPres(string diagID, string presID)
        {
            Insert("AquariumDiagPresentation", "dpresID, diagID, presID", "'" + diagID + "', '" + presID + "'");
        }

        public static void TreatPres(string treatID, string presID)
        {
            Insert("AquariumTreatPresentation", "tpresID, treatID, presID", "'" + treatID + "', '" + presID + "'");
        }

        public static string Playlist(string name, int index = 0)
        {
            return Insert("AquariumPlaylists", "playlistID, playlistName, playlistIndex, playlistDefault", Text(name) + ", " + index + ", 0");
        }

        public static string Item(string playlistID, string presID, int index, string description = null, string keywords = null)
        {
            // In SQL the filename is a\b\m.mp4, a path for FixPaths to strip. Edit bounds of -1
            // let the presentation's own bounds apply.
            return Insert("AquariumPlaylistItems", "plitemID, playlistID, presID, plitemIndex, plitemDescription, plitemKeywords, plitemFilename, plitemIsEdited, plitemEditStart, plitemEditEnd",
                          "'" + playlistID + "', '" + presID + "', " + index + ", " + Text(description) + ", " + Text(keywords) + ", 'a\\b\\m.mp4', 0, -1, -1");
        }

        /// <summary>
        /// Names keep list order, so comparisons check order as well as content.
        /// </summary>
        public static string[] Names(IEnumerable<Diagnosis> list) { return list.Select(d => d.Name).ToArray(); }
        public static string[] Names(IEnumerable<Treatment> list) { return list.Select(t => t.Name).ToArray(); }
        public static string[] Names(IEnumerable<Presentation> list) { return list.Select(p => p.Name).ToArray(); }
    }
}
