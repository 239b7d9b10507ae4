/*
 * Builds and runs SQL queries that fill an in-memory list of Presentation objects from the
 * AquariumPresentation table, and writes inserts, updates and deletes back to that table. Callers
 * set filter properties first (diagnosis, treatment, presentation, playlist, search text, date
 * range, surgery-only and visibility flags) and then call one of the public Load methods. Each of
 * those builds a WHERE prefix and hands it to the private Load, which chooses one of four query
 * shapes: recently played log, patient shares or standard library, manual playlist, or all
 * presentations. It then reads each row by column ordinal into a DBPresentation, plus an optional
 * playlist item or log entry. Write methods keep the list in step with the database and call
 * dbConnection.ClearCache after each successful change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Imaging.SQL
{
    /// <summary>
    /// Holds the filter state and the result list together, so one instance is configured, loaded,
    /// and then edited by list index. Update(int) and Delete(int) refer to positions in the list
    /// produced by the most recent Load or Insert.
    /// </summary>
    public class AquariumPresentationList : SQLTable
    {
        #region Fields

        /// <summary>
        /// Result list. It is cleared at the start of every private Load, and Insert, Update and
        /// Delete(int) keep it aligned with the database rows.
        /// </summary>
        private List<Presentation> _presentation = null;
        /// <summary>
        /// Checked in Load() in the order diagnosis, treatment, presentation; only the first
        /// non-empty one of these three ids shapes the WHERE prefix.
        /// </summary>
        private String _diagid = "";
        private String _treatid = "";
        private String _presid = "";
        /// <summary>
        /// Diagnosis and treatment name filters. The literal "All" or an empty string means no
        /// filter; the names are matched exactly against the locale-suffixed name columns.
        /// </summary>
        private String _diagFilter = "";
        private String _treatFilter = "";
        /// <summary>
        /// Substring search text, matched with LIKE against description, keywords, treatment names
        /// and diagnosis names after single quotes are doubled.
        /// </summary>
        private String _search = "";
        private Boolean _isSearching = false;
        /// <summary>
        /// Switches the recently played query between a deduplicated newest-first list and the full
        /// log. The full log is grouped per presentation in SQL and re-sorted by start time in
        /// memory.
        /// </summary>
        private Boolean _showAllRecentlyPlayed = false;
        /// <summary>
        /// Number of distinct presentations kept from the recently played log when the full log is
        /// not shown. The SQL fetches up to 150 times this many rows; with the default 30 that is
        /// TOP 4500.
        /// </summary>
        private int _recentlyPlayedDisplayLimit = 30;
        /// <summary>
        /// Non-empty value makes Load use one of the playlist or library query shapes instead of
        /// the all-presentations query.
        /// </summary>
        private String _playlistID = "";
        private String _employeeID = "";
        private Boolean _showDeleted = false;
        private Boolean _showHidden = false;
        /// <summary>
        /// Patient filter for the log query, applied only when ShowAllRecentlyPlayed is set;
        /// ShowCurrentPatientOnly uses Presentation.PatientGUID instead.
        /// </summary>
        private String _patid = "";
        /// <summary>
        /// Date bounds for log entries. DateTime.MinValue, the default, means no bound, and only
        /// the date part is used.
        /// </summary>
        private DateTime _datefrom;
        private DateTime _dateto;
        /// <summary>
        /// Completed means a logged amount of exactly 100. SQL applies this in the deduplicated
        /// log, and the row loop applies it when the full log is shown.
        /// </summary>
        private Boolean _showOnlyCompleted = false;

        #endregion

        #region Properties

        public List<Presentation> Presentations
        {
            get { return _presentation; }
        }

        public String DiagnosisID
        {
            get { return _diagid; }
            set { _diagid = value; }
        }

        public String TreatmentID
        {
            get { return _treatid; }
            set { _treatid = value; }
        }

        public String PresentationID
        {
            get { return _presid; }
            set { _presid = value; }
        }

        public String DiagnosisFilter
        {
            get { return _diagFilter; }
            set { _diagFilter = value; }
        }

        public String TreatmentFilter
        {
            get { return _treatFilter; }
            set { _treatFilter = value; }
        }

        public String SearchFilter
        {
            get { return _search; }
            set { _search = value; }
        }

        public Boolean IsSearching
        {
            get { return _isSearching; }
            set { _isSearching = value; }
        }

        public Boolean ShowAllRecentlyPlayed
        {
            get { return _showAllRecentlyPlayed; }
            set { _showAllRecentlyPlayed = value; }
        }

        /// <summary>
        /// When set, the log query keeps only rows whose patient matches the static
        /// Presentation.PatientGUID, and only if that value is not Guid.Empty.
        /// </summary>
        public Boolean ShowCurrentPatientOnly
        {
            get;
            set;
        }

        /// <summary>
        /// When set and EmployeeID is non-empty, the log query keeps only entries by that employee.
        /// </summary>
        public Boolean ShowCurrentEmployeeOnly
        {
            get;
            set;
        }

        public int RecentlyPlayedDisplayLimit
        {
            get { return _recentlyPlayedDisplayLimit; }
            set { _recentlyPlayedDisplayLimit = value; }
        }

        public String PlaylistID
        {
            get { return _playlistID; }
            set { _playlistID = value; }
        }

        public String EmployeeID
        {
            get { return _employeeID; }
            set { _employeeID = value; }
        }

        public Boolean ShowDeleted
        {
            get { return _showDeleted; }
            set { _showDeleted = value; }
        }

        public Boolean ShowHidden
        {
            get { return _showHidden; }
            set { _showHidden = value; }
        }

        public String PatID
        {
            get { return _patid; }
            set { _patid = value; }
        }

        public DateTime DateFrom
        {
            get { return _datefrom; }
            set { _datefrom = value; }
        }

        public DateTime DateTo
        {
            get { return _dateto; }
            set { _dateto = value; }
        }

        /// <summary>
        /// Ignored outside the recently played log query.
        /// </summary>
        public Boolean ShowOnlyCompleted
        {
            get { return _showOnlyCompleted; }
            set { _showOnlyCompleted = value; }
        }

        /// <summary>
        /// Adds the condition presSurgeryOnly = 1 OR presExternal &lt;&gt; 0 to every query shape,
        /// so external presentations pass regardless of the surgery flag.
        /// </summary>
        public bool IsSurgeryOnly
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the result list is created here; every filter starts at its field default, so a
        /// bare Load() returns all presentations that are not hidden and not Dolphin images.
        /// </summary>
        public AquariumPresentationList()
            : base()
        {
            _presentation = new List<Presentation>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches the file name against either the movie or the image column. Hidden and
        /// Dolphin-image rows are excluded, as long as no PlaylistID is set.
        /// </summary>
        public Boolean LoadByFilename(String filename)
        {
            String whereClause = "WHERE presMovieFile = " + sql.sqlString(filename) +
                                 " OR presImageFile = " + sql.sqlString(filename);
            return this.Load(whereClause, true);
        }

        /// <summary>
        /// Looks up presentations that are not external by their description in the current locale
        /// column. LoadByInternalName and Insert use the same duplicate test.
        /// </summary>
        public Boolean LoadByInternalName(String description)
        {
            String whereClause = "WHERE (presExternal IS NULL OR presExternal <> 1) AND presDescription" + DolphinSettings.GetLocaleColumnID() + " = N" + sql.sqlString(description);
            return this.Load(whereClause, true);
        }

        /// <summary>
        /// Loads presentations whose presExternal is null or 0. Hidden rows are included only when
        /// ShowHidden is set.
        /// </summary>
        public Boolean LoadInternalMedia()
        {
            String whereClause = "WHERE AP.presExternal IS NULL OR AP.presExternal = 0";
            return this.Load(whereClause, !this.ShowHidden);
        }

        // Load performs much like a constructor
        public Boolean Load()
        {
            // Empty when no id is set, so the private Load applies only the generated conditions.
            String whereClause = "";

            // The diagnosis and treatment branches exclude hidden and Dolphin-image rows
            // themselves, through membership subqueries on the link tables.
            if (_diagid != "")
                whereClause = "WHERE presID IN (SELECT presID FROM AquariumDiagPresentation WHERE diagID = " + sql.sqlGUID(_diagid) + ") AND presHidden <> 1 AND presDolphinImage <> 1";
            else if (_treatid != "")
                whereClause = "WHERE presID IN (SELECT presID FROM AquariumTreatPresentation WHERE treatID = " + sql.sqlGUID(_treatid) + ") AND presHidden <> 1 AND presDolphinImage <> 1";
            else if (_presid != "")
                whereClause = "WHERE presID = " + sql.sqlGUID(_presid);
            
            // Hidden rows are excluded unless a single presentation is requested by id. For
            // example, setting only PresentationID loads that one row even if it is hidden.
            return this.Load(whereClause, _presid == "");
        }


        /// <summary>
        /// whereClause is a complete clause that starts with "WHERE", or it is empty. The generated
        /// conditions are ANDed to it in parentheses. excludeHidden set to true adds filters that
        /// exclude hidden and Dolphin-image rows. Returns false
        /// only when the library script for a Recently Played playlist cannot be read. An empty
        /// result set still returns true with an empty list.
        /// </summary>
        private Boolean Load(String whereClause, Boolean excludeHidden = true)
        {
            // Sentinel filter value meaning no diagnosis or treatment restriction.
            String All = "All";
            // Cleared before any early return, so a failed library script read leaves the list
            // empty.
            this._presentation.Clear();

            //selecting presentation names
            Boolean selectingLOG = false;
            // These two flags record the query shape. The row loop and GetDBStringValue use them
            // to pick the column ordinals past the 24 shared presentation columns (0 to 23).
            Boolean selectingPLI = false;

            //SQL select statement (when string substitutions are made)
            String sqlSelect = "";

            //SQL beginning of a statement
            String fromContent = "";
            String joinContent = "";
            String whereContent = "";
            String orderContent = "";
            // Receives the library script text from GetLibraryScript. It is used as a prefix in
            // the log query and as an IN subquery for standard libraries.
            String std = "";

            #region Build SQL Statement

            // Choosing a query shape: a playlist id leads to the log, library or manual playlist
            // query; otherwise all presentations are queried. The excludeHidden argument only
            // affects the all-presentations shape.
            if (this._playlistID != "")
            {
                // Recently played library: the statement is built over DatabaseLog, joined to
                // presentations by dlOldID, with the library script text placed ahead of the
                // SELECT.
                if (dbAquariumPlaylists.IsRecentlyPlayedLibrary(_playlistID))
                {
                    //library query
                    if (dbAquariumPlaylists.GetLibraryScript(_playlistID, true, out std))
                    {
                        //get full query
                        sqlSelect = std;
                        
                        //modify library query to include log entries
                        sqlSelect += "SELECT " + (this.ShowAllRecentlyPlayed ? "" : "TOP " + (this.RecentlyPlayedDisplayLimit * 150).ToString()) + // Return last n log entries
                            " AP.presID, AP.presDescription" + DolphinSettings.GetLocaleColumnID() + ", AP.presKeywords" + DolphinSettings.GetLocaleColumnID() +
                            ", AP.presMovieFile, AP.presThumbFile, AP.presImageFile, AP.presIndex, AP.presExternal, AP.presManufacturer, AP.presWebLink, AP.presHidden, AP.presTimepoint, AP.presDolphinImageType, AP.presDolphinImage, AP.presDolphinImageTypeNum, AP.presHasSound, AP.presDuration, AP.presIsEdited, AP.presEditStart, AP.presEditEnd, AP.presIsFavorite, AP.langID, AP.presDateAdded, AP.presHasCaption, "; // Library content columns
                        // Log columns occupy ordinals 24 to 35 (dlDate, a NULL stop-time
                        // placeholder, amount, note, patient, other id, dlOldID, employee id and
                        // names, computer, version).
                        sqlSelect += "L.dlDate, NULL, L.dlAmount, L.dlNote, L.patID, F.patOtherID, L.dlOldID, L.empID, E.empFirstName, E.empLastName, L.dlCompName, L.dlProgramVersion, "; // Modified Log entry content columns
                        // Ordinals 36 and 37 are the unsuffixed English description and keywords,
                        // 38 is ltCode, and 39 and 40 are the patient names read only in full-log
                        // mode.
                        sqlSelect += "AP.presDescription presDescription_english, AP.presKeywords presKeywords_english, L.ltCode, F.patFirstName, F.patLastName\n"; // Exclude Playlist Item content columns

                        // With ShowDeleted the join becomes LEFT OUTER, so log rows whose
                        // presentation no longer exists are still returned. Their null presID
                        // makes the row loop skip them.
                        fromContent = " FROM DatabaseLog L " + (this.ShowDeleted ? "LEFT OUTER " : "") + // If in Everything, Deleted, or Hidden, show those log entries that are pointing to deleted/missing presentations. Include Outer Join.
                            "JOIN AquariumPresentation AP ON AP.presID = L.dlOldID "; // JOIN clause

                        //Modified LOG condition
                        fromContent += " LEFT OUTER JOIN Employees E on L.empID = E.empID LEFT OUTER JOIN Patients F on L.patID = F.patID "; // More joins

                        // Full-log mode groups rows by dlOldID with the newest first, so
                        // consecutive rows for one presentation can be merged in the loop.
                        // Otherwise pure date order lets the first occurrence of each id be its
                        // most recent play.
                        orderContent = this.ShowAllRecentlyPlayed ? " ORDER BY L.dlOldID, L.dlDate DESC, L.ltCode" : " ORDER BY L.dlDate DESC"; // Finish out the modified query

                        // Always ends with the ltCode condition, so whereContent is non-empty from
                        // here on and each later condition is joined with AND.
                        whereContent = (this.ShowCurrentEmployeeOnly && this._employeeID != null && this._employeeID != "" ? "L.empID = " + sql.sqlGUID(this._employeeID) + " AND " : "") +
                            (this.ShowCurrentPatientOnly && Presentation.PatientGUID != Guid.Empty ? "L.patID = " + sql.sqlGUID(Presentation.PatientGUID.ToString()) + " AND " : "") +
                            "L.ltCode in ('AQPLAY','AQFINISH')";
                        // The PatID filter applies only in full-log mode and is added on top of
                        // any ShowCurrentPatientOnly condition.
                        if (this.ShowAllRecentlyPlayed && this._patid != null && this._patid != "")
                        {
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "L.patID = " + sql.sqlGUID(this._patid);
                        }

                        // Builds the string from the date parts without zero padding; for example,
                        // month 3 and day 5 give "-3-5 00:00:00.000" after the year. The time of
                        // day in DateFrom is discarded.
                        if (this._datefrom != DateTime.MinValue)
                        {
                            String startrange = _datefrom.Year + "-" + _datefrom.Month + "-" + _datefrom.Day + " 00:00:00.000";
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "L.dlDate >= '" + startrange + "'";
                        }
                        if (this._dateto != DateTime.MinValue)
                        {
                            // The end bound is inclusive up to 23:59:59.999 of DateTo's day, so
                            // entries throughout that day are included.
                            String endrange = _dateto.Year + "-" + _dateto.Month + "-" + _dateto.Day + " 23:59:59.999";
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "L.dlDate <= '" + endrange + "'";
                        }

                        // In full-log mode this filter is applied in the row loop instead, after a
                        // play has been merged with its finish entry.
                        if (this._showOnlyCompleted && !this.ShowAllRecentlyPlayed)
                        {
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "L.dlAmount = 100";
                        }

                        // Hidden presentations are excluded unless ShowHidden is set.
                        if (!this._showHidden)
                        {
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "AP.presHidden <> 1";
                        }
                        else
                        {
                            if (whereContent == "")
                                whereContent = "1=1";
                        }

                        if (this.IsSurgeryOnly)
                        {
                            if (whereContent != "")
                                whereContent += " AND ";
                            whereContent += "(AP.presSurgeryOnly = 1 OR AP.presExternal <> 0)";
                        }

                        // Marks the log shape, so rows are read with the log column layout and
                        // deduplicated or merged below.
                        selectingLOG = true;
                    }
                    else
                        return false;
                }
                else
                {
                    //playlist
                    sqlSelect = "SELECT AP.presID, AP.presDescription" + DolphinSettings.GetLocaleColumnID() + ", AP.presKeywords" + DolphinSettings.GetLocaleColumnID() +
                        ", AP.presMovieFile, AP.presThumbFile, AP.presImageFile, AP.presIndex, AP.presExternal, AP.presManufacturer, AP.presWebLink, AP.presHidden, AP.presTimepoint, AP.presDolphinImageType, AP.presDolphinImage, AP.presDolphinImageTypeNum, AP.presHasSound, AP.presDuration, AP.presIsEdited, AP.presEditStart, AP.presEditEnd, AP.presIsFavorite, AP.langID, AP.presDateAdded, AP.presHasCaption"; // Presentation content columns
                    // Library and all-presentations shapes share these 24 leading columns, so
                    // ordinals 0 to 23 mean the same in every shape.
                    fromContent = " FROM AquariumPresentation AP";

                    // A playlist id with a readable library script is a library. Otherwise it is
                    // treated as a manual playlist whose items live in AquariumPlaylistItems.
                    if (dbAquariumPlaylists.GetLibraryScript(_playlistID, true, out std))
                    {
                        //library
                        sqlSelect += ", AP.presDescription presDescription_english, AP.presKeywords presKeywords_english";

                        if (dbAquariumPlaylists.IsPatientSharesLibrary(_playlistID))
                        {
                            // Patient Shares
                            joinContent = " JOIN AquariumShares AQS ON AQS.presID = AP.presID";
                            // Shares are those of the static Presentation.PatientGUID and are
                            // ordered by their share index rather than by name.
                            whereContent = "AQS.patID = " + sql.sqlGUID(Presentation.PatientGUID) + (this.IsSurgeryOnly ? " AND (AP.presSurgeryOnly = 1 OR AP.presExternal <> 0) " : "");
                            orderContent = " ORDER BY AQS.shareIndex";
                        }
                        else
                        {
                            // Internal standard libraries
                            whereContent = "(AP.presID IN (" + std + (this.IsSurgeryOnly ? " AND (AP.presSurgeryOnly = 1 OR AP.presExternal <> 0) " : "") + "))";
                            orderContent = " ORDER BY AP.presDescription" + DolphinSettings.GetLocaleColumnID() + " ";
                        }
                    }
                    else
                    {
                        // Manual playlist
                        selectingPLI = true;
                        // Playlist item columns take ordinals 24 to 33 and 34 to 36 (locale
                        // keywords, English description, English keywords), which the
                        // item-building block reads.
                        sqlSelect += ", API.plitemID, API.playlistID, API.plitemDescription" + DolphinSettings.GetLocaleColumnID() + ", API.plitemIndex, API.presID, API.plitemFilename, API.langID, API.plitemIsEdited, API.plitemEditStart, API.plitemEditEnd";
                        sqlSelect += ", API.plitemKeywords" + DolphinSettings.GetLocaleColumnID() + ", API.plitemDescription plitemDescription_english, API.plitemKeywords plitemKeywords_english";
                        // Presentation English columns come last here, at 37 and 38;
                        // GetDBStringValue reaches them as ordinal + 1.
                        sqlSelect += ", AP.presDescription presDescription_english, AP.presKeywords presKeywords_english";

                        // Join presentations with playlist items
                        joinContent = " JOIN AquariumPlaylistItems API ON AP.presID = API.presID ";
                        // The join already restricts rows to this playlist, and the IN subquery
                        // repeats the same membership test. Rows come out in playlist item order.
                        whereContent = "API.playlistID = " + sql.sqlGUID(_playlistID) + " AND (AP.presID IN (SELECT presID FROM AquariumPlaylistItems WHERE playlistID = " + sql.sqlGUID(_playlistID) + "))" + (this.IsSurgeryOnly ? " AND (AP.presSurgeryOnly = 1 OR AP.presExternal <> 0)" : "");
                        orderContent = "ORDER BY API.plitemIndex";
                    }
                }
            }
            else
            {
                //all profile presentations
                sqlSelect = "SELECT AP.presID, AP.presDescription" + DolphinSettings.GetLocaleColumnID() + ", AP.presKeywords" + DolphinSettings.GetLocaleColumnID() +
                    ", AP.presMovieFile, AP.presThumbFile, AP.presImageFile, AP.presIndex, AP.presExternal, AP.presManufacturer, AP.presWebLink, AP.presHidden, AP.presTimepoint, AP.presDolphinImageType, AP.presDolphinImage, AP.presDolphinImageTypeNum, AP.presHasSound, AP.presDuration, AP.presIsEdited, AP.presEditStart, AP.presEditEnd, AP.presIsFavorite, AP.langID, AP.presDateAdded, AP.presHasCaption, AP.presDescription presDescription_english, AP.presKeywords presKeywords_english";
                // All presentations, sorted by the locale description column.
                fromContent = " FROM AquariumPresentation AP";
                orderContent = " ORDER BY presDescription" + DolphinSettings.GetLocaleColumnID() + " ";
                // Hidden and Dolphin-image rows are dropped only when the caller asked for
                // excludeHidden.
                if (excludeHidden)
                    whereContent = "AP.presHidden <> 1 AND AP.presDolphinImage <> 1" + (this.IsSurgeryOnly ? " AND (AP.presSurgeryOnly = 1 OR AP.presExternal <> 0) " : "");
                else if (this.IsSurgeryOnly)
                    whereContent = "(AP.presSurgeryOnly = 1 OR AP.presExternal <> 0)";
                else
                    whereContent = "1=1"; // a base for the filters below, which begin with " AND "
            }

            // Doubling single quotes keeps the text inside the N'...' literals below. A null
            // filter becomes an empty string here, but the raw fields are still what the tests
            // below compare.
            String diagFilter = EscapeText(_diagFilter);
            String treatFilter = EscapeText(_treatFilter);
            String search = EscapeText(_search);

            // Both filters set (neither empty nor "All"): inner joins require a match on both
            // names.
            if (_diagFilter != "" && _diagFilter != All && _treatFilter != "" && _treatFilter != All)
            {
                joinContent += " JOIN AquariumDiagPresentation ADP ON AP.presID = ADP.presID JOIN AquariumDiagnosis AD ON AD.diagID = ADP.diagID JOIN AquariumTreatPresentation ATP ON AP.presID = ATP.presID JOIN AquariumTreatment AT ON AT.treatID = ATP.treatID";
                whereContent += " AND AD.diagName" + DolphinSettings.GetLocaleColumnID() + " = N'" + diagFilter + "' AND AT.treatName" + DolphinSettings.GetLocaleColumnID() + " = N'" + treatFilter + "'";

            }
            else if (_diagFilter != "" && _diagFilter != All)
            {
                joinContent += " JOIN AquariumDiagPresentation ADP ON AP.presID = ADP.presID JOIN AquariumDiagnosis AD ON AD.diagID = ADP.diagID";
                whereContent += " AND AD.diagName" + DolphinSettings.GetLocaleColumnID() + " = N'" + diagFilter + "'";
                // A diagnosis filter with an empty treatment filter keeps only presentations that
                // have no treatment link. With treatment filter "All" this condition is not added.
                if (_treatFilter == "")
                    whereContent += " AND NOT EXISTS (SELECT * FROM AquariumTreatPresentation ATP where ATP.presID = AP.presID)";
            }
            else if (_treatFilter != "" && _treatFilter != All)
            {
                joinContent += " JOIN AquariumTreatPresentation ATP ON AP.presID = ATP.presID JOIN AquariumTreatment AT ON AT.treatID = ATP.treatID";
                whereContent += " AND AT.treatName" + DolphinSettings.GetLocaleColumnID() + " = N'" + treatFilter + "'";
            }

            if (_search != "")
            {
                // The ends-with test ignores case. A search ending in " i" or " ii" gets extra NOT
                // LIKE terms on search + "i". For example, "class i" then matches "class i" but
                // not "class ii" or "class iii".
                if (_search.EndsWith(" i", true, null) || _search.EndsWith(" ii", true, null))
                {
                    // Numeral suffix: exclude longer numerals, Hide Hidden/Dolphin Presentations for filtering.
                    whereContent += " AND AP.presHidden <> 1 AND AP.presDolphinImage <> 1 AND (AP.presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR AP.presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'";
                    // The same exclusion is applied inside the treatment and diagnosis name
                    // subqueries, so a treatment named with a longer numeral does not pull the
                    // presentation in.
                    whereContent += " OR AP.presID IN (SELECT presID FROM AquariumTreatPresentation WHERE treatID IN (SELECT treatID FROM AquariumTreatment WHERE treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND treatName" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'))";
                    whereContent += " OR AP.presID IN (SELECT presID FROM AquariumDiagPresentation WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND diagName" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%')))";
                    // This applies outside the OR group, so a presentation is dropped if its own
                    // description or keywords contain the longer numeral, even when it matched
                    // through a treatment or diagnosis.
                    whereContent += " AND AP.presDescription" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%' AND AP.presKeywords" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'";
                }
                else
                {
                    //Default: Hide Hidden/Dolphin Presentations for filtering. 
                    whereContent += " AND AP.presHidden <> 1 AND AP.presDolphinImage <> 1 AND (AP.presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR AP.presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'";
                    // Any search also excludes hidden and Dolphin-image presentations, whatever
                    // excludeHidden or ShowHidden say.
                    whereContent += " OR AP.presID IN (SELECT presID FROM AquariumTreatPresentation WHERE treatID IN (SELECT treatID FROM AquariumTreatment WHERE treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'))";
                    whereContent += " OR AP.presID IN (SELECT presID FROM AquariumDiagPresentation WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%')))";
                }
            }

            // Now create the complete query for execution...
            sqlSelect += fromContent;
            // The join clauses go after FROM and before WHERE, and the order clause is added last.
            sqlSelect += joinContent;
            // A caller's whereClause already contains WHERE. Its condition and the generated
            // conditions are each wrapped in parentheses and ANDed, so OR clauses in whereClause
            // do not bind loosely.
            if (whereClause != "")
            {
                // Drops the first five characters, so whereClause must begin with exactly "WHERE".
                // For example, "WHERE a OR b" plus generated "c" becomes " WHERE ( a OR b) AND
                // (c)".
                sqlSelect += " WHERE (" + whereClause.Substring("WHERE".Length) + ")";
                if (whereContent != "")
                    sqlSelect += " AND (" + whereContent + ")";
            }
            else
            {
                if (whereContent != "")
                    sqlSelect += " WHERE " + whereContent;
            }

            // orderContent differs in spacing between shapes (the manual playlist one has no
            // leading space). It relies on joinContent or whereContent ending in a space or being
            // followed by " WHERE".
            sqlSelect += orderContent;
            
            #endregion

            #region Perform Query

            // Fetch Presentation Records
            System.Data.DataTableReader recordset = sql.OpenRecordset(sqlSelect, dbAquariumPlaylists.IsEverythingLibrary(_playlistID));
            // A null reader or no rows leaves the list empty and still returns true.
            if (recordset != null && recordset.HasRows)
            {
                // State carried between consecutive rows in full-log mode, used to merge a
                // presentation's finish entry into its play entry.
                string lastlogguid = "";
                int lastlogamount = 0;
                DateTime lastlogdate = DateTime.MinValue;
                // Distinct presentation ids accepted so far in the deduplicated recently played
                // mode.
                List<string> displayedpres = new List<string>();

                while (recordset.Read())
                {
                    // Rows with a null presID, such as log rows kept by the outer join for missing
                    // presentations, are skipped before anything else.
                    string id = recordset.IsDBNull(0) ? "" : recordset.GetGuid(0).ToString();
                    if (id.Length == 0)
                        continue;

                    // Rows arrive newest first, so keeping only the first row per id keeps each
                    // presentation's latest play. With limit 30, the loop stops at the 31st
                    // distinct id.
                    if (selectingLOG && ! this.ShowAllRecentlyPlayed)
                    {
                        // only select X number of the most recent and unique
                        if (displayedpres.Count == this.RecentlyPlayedDisplayLimit)
                            break; // done! reached the limit
                        else if (displayedpres.Contains(id))
                            continue; // repeat entry
                        else
                            displayedpres.Add(id);
                    }

                    // A blank locale description falls back to the English column, whose ordinal
                    // depends on the query shape.
                    string desc = recordset.IsDBNull(1) ? "" : recordset.GetString(1);
                    if (desc.Trim().Length == 0)
                        desc = GetDBStringValue(36, selectingLOG, selectingPLI, recordset);

                    string keywords = recordset.IsDBNull(2) ? "" : recordset.GetString(2);
                    if (keywords.Trim().Length == 0)
                        keywords = GetDBStringValue(37, selectingLOG, selectingPLI, recordset);

                    #region Build Presentation Object

                    string moviefile = recordset.IsDBNull(3) ? "" : recordset.GetString(3);
                    string thumbfile = recordset.IsDBNull(4) ? "" : recordset.GetString(4);
                    string imagefile = recordset.IsDBNull(5) ? "" : recordset.GetString(5);
                    // Null index, edit start and edit end become -1, and a null duration becomes
                    // 0. Boolean columns read as false when null.
                    int index = recordset.IsDBNull(6) ? -1 : recordset.GetInt32(6);
                    // Byte and Int32 getters follow the column types. Flag columns are read with
                    // different getters, so a column type change needs a matching change here.
                    bool isExternal = !recordset.IsDBNull(7) && recordset.GetByte(7) != 0;
                    bool isManufacturer = !recordset.IsDBNull(8) && recordset.GetByte(8) != 0;
                    string weblink = recordset.IsDBNull(9) ? "" : recordset.GetString(9);
                    bool isHidden = !recordset.IsDBNull(10) && recordset.GetInt32(10) != 0;
                    string timepoint = recordset.IsDBNull(11) ? "" : recordset.GetString(11);
                    string dolimageType = recordset.IsDBNull(12) ? "" : recordset.GetString(12);
                    bool isdolimage = !recordset.IsDBNull(13) && recordset.GetInt32(13) != 0;
                    string dolimageTypeNum = recordset.IsDBNull(14) ? "" : recordset.GetString(14);
                    bool hassound = !recordset.IsDBNull(15) && recordset.GetInt32(15) != 0;
                    double duration = recordset.IsDBNull(16) ? 0 : recordset.GetDouble(16);
                    bool isedited = !recordset.IsDBNull(17) && recordset.GetByte(17) != 0;
                    long start = recordset.IsDBNull(18) ? -1 : recordset.GetInt64(18);
                    long end = recordset.IsDBNull(19) ? -1 : recordset.GetInt64(19);
                    bool isfav = !recordset.IsDBNull(20) && recordset.GetByte(20) != 0;
                    string langid = recordset.IsDBNull(21) ? "" : recordset.GetGuid(21).ToString();
                    DateTime dateadded = recordset.IsDBNull(22) ? DateTime.MinValue : recordset.GetDateTime(22);
                    bool hascc = !recordset.IsDBNull(23) && recordset.GetInt32(23) != 0;

                    DBPresentation pres = new DBPresentation(id, desc, keywords, moviefile, thumbfile, imagefile,
                        index, isExternal, isManufacturer, weblink, isHidden, timepoint, dolimageType, isdolimage, dolimageTypeNum, hassound,
                        duration, isedited, start, end, isfav, langid, dateadded, hascc);

                    #endregion

                    dbAquariumPlaylistItem pli = null;

                    #region Build Playlist Item if applicable

                    // Manual playlist rows build a playlist item only when plitemID (ordinal 24)
                    // is not null.
                    if (selectingPLI && recordset.IsDBNull(24) == false)
                    {
                        string plitemPlaylistID = recordset.IsDBNull(25) ? "" : recordset.GetGuid(25).ToString();

                        // Join set to maintain english fields
                        string plitemDesc = recordset.IsDBNull(26) ? "" : recordset.GetString(26);
                        // Description falls back in stages: item locale text, then item English
                        // text, then the presentation's description, then the presentation's
                        // English text. A stage counts as missing when empty or when it equals the
                        // presentation's own value at the same level.
                        if (plitemDesc.Length == 0 || plitemDesc == desc)
                        {
                            plitemDesc = recordset.IsDBNull(35) ? "" : recordset.GetString(35);
                            if (plitemDesc.Length == 0 || plitemDesc == GetDBStringValue(36, selectingLOG, selectingPLI, recordset))
                            {
                                plitemDesc = desc;
                                if (plitemDesc.Length == 0)
                                    plitemDesc = GetDBStringValue(36, selectingLOG, selectingPLI, recordset);
                            }
                        }

                        // Keywords use the same fallback chain with the keyword columns (34
                        // locale, 36 item English, 38 presentation English).
                        string plitemKeywords = recordset.IsDBNull(34) ? "" : recordset.GetString(34);
                        if (plitemKeywords.Length == 0 || plitemKeywords == keywords)
                        {
                            plitemKeywords = recordset.IsDBNull(36) ? "" : recordset.GetString(36);
                            if (plitemKeywords.Length == 0 || plitemKeywords == GetDBStringValue(37, selectingLOG, selectingPLI, recordset))
                            {
                                plitemKeywords = keywords;
                                if (plitemKeywords.Length == 0)
                                    plitemKeywords = GetDBStringValue(37, selectingLOG, selectingPLI, recordset);
                            }
                        }

                        int plitemindex = recordset.IsDBNull(27) ? -1 : recordset.GetInt32(27);
                        string plitemPresID = recordset.IsDBNull(28) ? "" : recordset.GetGuid(28).ToString();
                        string plitemFilename = recordset.IsDBNull(29) ? "" : recordset.GetString(29);
                        string plitemLangID = recordset.IsDBNull(30) ? "" : recordset.GetGuid(30).ToString();
                        bool plitemIsEdited = !recordset.IsDBNull(31) && recordset.GetByte(31) != 0;
                        long plitemStart = recordset.IsDBNull(32) ? -1 : recordset.GetInt64(32);
                        long plitemEnd = recordset.IsDBNull(33) ? -1 : recordset.GetInt64(33);

                        // The item id is read directly from ordinal 24, which was checked for null
                        // above.
                        pli = new dbAquariumPlaylistItem(recordset.GetGuid(24).ToString(), plitemPlaylistID, plitemDesc, plitemKeywords, plitemindex, plitemPresID, plitemFilename, plitemLangID, plitemIsEdited, plitemStart, plitemEnd);
                    }

                    #endregion

                    #region Build Log Entry if applicable

                    // Every row in log mode gets a log entry, because the only paths that skip one
                    // also skip the row. The sort below relies on this.
                    DBLogEntry logentry = null;
                    if (selectingLOG)
                    {
                        // fields
                        DateTime startTime = recordset.IsDBNull(24) ? DateTime.MinValue : recordset.GetDateTime(24);
                        // Ordinal 25 is the NULL placeholder in the SELECT, so stopTime is always
                        // DateTime.MinValue.
                        DateTime stopTime = recordset.IsDBNull(25) ? DateTime.MinValue : recordset.GetDateTime(25);
                        // The decimal amount is truncated toward zero; for example 99.9 becomes
                        // 99, which then fails the completed test of exactly 100.
                        int amount = recordset.IsDBNull(26) ? 0 : (int) recordset.GetDecimal(26);
                        string note = recordset.IsDBNull(27) ? "" : recordset.GetString(27);
                        string patID = recordset.IsDBNull(28) ? "" : recordset.GetGuid(28).ToString();
                        string otherID = recordset.IsDBNull(29) ? "" : recordset.GetString(29);
                        // dlOldID is read as a string and compared as text against lastlogguid in
                        // the merge below.
                        string oldID = recordset.IsDBNull(30) ? "" : recordset.GetString(30);
                        string empID = recordset.IsDBNull(31) ? "" : recordset.GetGuid(31).ToString();
                        string empFirstName = recordset.IsDBNull(32) ? "" : recordset.GetString(32);
                        string empLastName = recordset.IsDBNull(33) ? "" : recordset.GetString(33);
                        string compName = recordset.IsDBNull(34) ? "" : recordset.GetString(34);
                        string progVersion = recordset.IsDBNull(35) ? "" : recordset.GetString(35);
                        string ltcode = recordset.IsDBNull(38) ? "" : recordset.GetString(38);

                        // exclude-fields above
                        String firstName = "";
                        String lastName = "";
                        // Full-log mode merges and filters entries; the deduplicated mode leaves
                        // patient names empty and keeps every accepted row.
                        if (this.ShowAllRecentlyPlayed)
                        {
                            if (patID.Trim().Length > 0)
                            {
                                firstName = recordset.IsDBNull(39) ? "" : recordset.GetString(39);
                                lastName = recordset.IsDBNull(40) ? "" : recordset.GetString(40);
                            }

                            // A finish entry is remembered and skipped. For example, FINISH at
                            // 10:05 with amount 100, then PLAY at 10:00 with amount 0, yields one
                            // row dated 10:05 with amount 100.
                            if (lastlogguid == oldID && ltcode == "AQFINISH") // same op, finish, already have complete log entry.
                            {
                                // skip display, completed item probably prematurely exited
                                lastlogguid = oldID;
                                lastlogamount = amount; // 0
                                lastlogdate = startTime;
                                continue;
                            }
                            else if (lastlogguid == oldID && ltcode == "AQPLAY" && lastlogdate > startTime) // same op, and in descending order, so lower date
                            {
                                // use only the most complete (remember, the DB log is ordered descending DATE)
                                startTime = lastlogdate;
                                // Within one presentation, rows are newest first, so a later
                                // remembered entry replaces this play's time and amount.
                                amount = lastlogamount;
                            }

                            // Remembered even for rows skipped below, so the next row of the same
                            // presentation can merge with it.
                            lastlogguid = oldID;
                            lastlogamount = amount;
                            lastlogdate = startTime;

                            // Finish without play or not recorded does not show in Recently Played
                            if (ltcode != "AQFINISH" && amount != 0)
                            {
                                // Finish rows and zero-amount plays are never shown. With
                                // ShowOnlyCompleted, merged amounts below 100 are also dropped.
                                if (this._showOnlyCompleted && amount < 100)
                                    continue;
                            }
                            else
                                continue;
                        }
                        logentry = new DBLogEntry(startTime, stopTime, amount, note, patID, otherID, oldID, empID, empFirstName, empLastName, compName, progVersion, firstName, lastName);
                    }

                    #endregion

                    // Append displayed element to list (ignoring incomplete data)
                    Presentation item = new Presentation();
                    item.InternalPresentation = pres;
                    item.InternalPlaylistItem = pli;
                    item.InternalLogEntry = logentry;
                    this._presentation.Add(item);
                }

                // Full-log rows arrive grouped by presentation, so they are re-sorted newest first
                // by start time. The other modes keep the SQL order.
                if (selectingLOG && ShowAllRecentlyPlayed)
                {
                    // If viewing full log, rearrange! *Others retain log order!
                    this._presentation.Sort(delegate(Presentation x, Presentation y)
                        {
                            // Entries with equal start times have no guaranteed relative order
                            // after List.Sort.
                            if (x.InternalLogEntry.StartTime > y.InternalLogEntry.StartTime)
                                return -1;
                            else if (x.InternalLogEntry.StartTime < y.InternalLogEntry.StartTime)
                                return 1;
                            else
                                return 0;
                        }
                    );
                }
            }

            #endregion

            // All is well
            return true;
        }

        /// <summary>
        /// Doubles single quotes so text can sit inside a quoted SQL literal; null yields an empty
        /// string.
        /// </summary>
        private static String EscapeText(String value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads the English fallback for ordinal 36 (description) or 37 (keywords) from where the
        /// current query shape placed it.
        /// </summary>
        private string GetDBStringValue(int ordinal, bool selectingLOG, bool selectingPLI, System.Data.DataTableReader recordset)
        {
            // An empty string is returned when the column is null, and in manual playlist mode
            // also when column 23 is null.
            string target = "";

            // The English fallback columns follow the content columns; their position depends on the query shape
            if (selectingLOG)
                target = recordset.IsDBNull(ordinal) ? "" : recordset.GetString(ordinal);
            else if (selectingPLI && !recordset.IsDBNull(ordinal - 13))
                target = recordset.IsDBNull(ordinal + 1) ? "" : recordset.GetString(ordinal + 1);
            else if (!selectingPLI)
                target = recordset.IsDBNull(ordinal - 12) ? "" : recordset.GetString(ordinal - 12);

            // Log shape: the ordinal is used unchanged (36 or 37). Manual playlist: ordinal + 1
            // (37 or 38). Library and all shapes: ordinal - 12 (24 or 25).
            return target;
        }

        /// <summary>
        /// Inserts a presentation unless it has an empty name or one that is not external already
        /// uses the same description in the current locale column. In the duplicate case the
        /// caller's object gets the existing id and the method returns false.
        /// </summary>
        public Boolean Insert(DBPresentation pres)
        {
            if (pres.Name == "")
                return false;

            //check to see if presentation with same description exists
            String sqlSelect = "SELECT presID FROM AquariumPresentation WHERE presExternal <> 1 AND presDescription" + DolphinSettings.GetLocaleColumnID() +
                " = N" + sql.sqlString(pres.Name);
            // A null reader is treated like a duplicate, so the insert is not attempted.
            System.Data.DataTableReader recordset = sql.OpenRecordset(sqlSelect, false);

            if (recordset == null || recordset.HasRows)
            {
                //record exists - exit
                if (recordset != null && recordset.Read())
                    pres.ID = recordset.GetGuid(0).ToString();
                return false;
            }

            //doesn't exist - add new record
            String id = Guid.NewGuid().ToString();
            // The new id is generated here; GETDATE sets the date added on the server rather than
            // from pres.
            sqlSelect = "INSERT INTO AquariumPresentation (presID, presDescription" + DolphinSettings.GetLocaleColumnID() + ", presKeywords" + DolphinSettings.GetLocaleColumnID() +
                ", presMovieFile, presThumbFile, presImageFile, presIndex, presExternal, presManufacturer, presWebLink, presDateAdded, presHidden, presTimepoint, presDolphinImageType, presDolphinImage, presDolphinImageTypeNum, presHasSound, presHasCaption, presDuration, presIsEdited, presEditStart, presEditEnd, presIsFavorite, langID) " +
                "VALUES (" + sql.sqlGUID(id) + ", N" + sql.sqlString(pres.Name) + ", N" + sql.sqlString(pres.Keywords) +
                ", " + sql.sqlString(pres.MovieFileRaw) + ", " + sql.sqlString(pres.ThumbFileRaw) + ", " + sql.sqlString(pres.ImageFileRaw) +
                ", " + pres.Index.ToString() + ", " + (pres.IsExternal ? "1" : "0") + ", " + (pres.IsManufacturer ? "1" : "0") +
                ", " + sql.sqlString(pres.WebLink) + ", GETDATE(), " + (pres.IsHidden ? "1" : "0") + ", " + sql.sqlString(pres.Timepoint) +
                ", " + sql.sqlString(pres.DolImageType) + ", " + (pres.IsDolphinImage ? "1" : "0") + ", " + sql.sqlString(pres.DolImageTypeNum) + ", " + (pres.HasSound ? "1" : "0") + ", " + (pres.HasCaption ? "1" : "0") +
                ", " + pres.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (pres.IsEdited ? "1" : "0") + ", " + pres.EditStart.ToString() + ", " + pres.EditEnd.ToString() +
                ", " + (pres.IsFavorite ? "1" : "0") + ", " + sql.sqlGUID(pres.LangID) + ")";

            // Only after at least one affected row does pres receive the new id and join the list.
            if (sql.ExecuteCommand(sqlSelect) > 0)
            {
                //save GUID
                pres.ID = id;

                //add presentation to list
                Presentation item = new Presentation();
                item.InternalPresentation = pres;
                this._presentation.Add(item);

                // Cache is cleared after every successful write in this class, so later reads see
                // the change.
                dbConnection.ClearCache();

                //success
                return true;
            }

            //add failed - exit
            return false;
        }

        /// <summary>
        /// Writes pres over the row at the given list position, after checking that no other
        /// presentation that is not external has the same description. Only the upper bound of
        /// index is checked.
        /// </summary>
        public Boolean Update(int index, DBPresentation pres)
        {
            if (index >= _presentation.Count)
                return false;

            //check to see if another presentation with same description exists
            String sqlSelect = "SELECT * FROM AquariumPresentation WHERE presExternal <> 1 AND presDescription" + DolphinSettings.GetLocaleColumnID() +
                " = N" + sql.sqlString(pres.Name) + " AND presID <> " + sql.sqlGUID(_presentation[index].ID);
            // The duplicate test excludes the row being updated, so saving without renaming is
            // allowed.
            System.Data.DataTableReader recordset = sql.OpenRecordset(sqlSelect, false);
            if (recordset == null || recordset.HasRows)
            {
                //record exists
                return false;
            }

            //No duplicate records so update presentation
            sqlSelect = "UPDATE AquariumPresentation SET presDescription" + DolphinSettings.GetLocaleColumnID() + " = N" + sql.sqlString(pres.Name) + 
                ", presKeywords" + DolphinSettings.GetLocaleColumnID() + " = N" + sql.sqlString(pres.Keywords) +
                ", presMovieFile = " + sql.sqlString(pres.MovieFileRaw) + ", presThumbFile = " + sql.sqlString(pres.ThumbFileRaw) + ", presImageFile = " + sql.sqlString(pres.ImageFileRaw) +
                ", presIndex = " + pres.Index.ToString() + ", presExternal = " + (pres.IsExternal ? "1" : "0") + ", presManufacturer = " + (pres.IsManufacturer ? "1" : "0") +
                ", presWebLink = " + sql.sqlString(pres.WebLink) + ", presHidden = " + (pres.IsHidden ? "1" : "0") + ", presTimepoint = " + sql.sqlString(pres.Timepoint) +
                ", presDolphinImageType = " + sql.sqlString(pres.DolImageType) + ", presDolphinImage = " + (pres.IsDolphinImage ? "1" : "0") + ", presDolphinImageTypeNum = " + sql.sqlString(pres.DolImageTypeNum) + ", presHasSound = " + (pres.HasSound ? "1" : "0") + ", presHasCaption = " + (pres.HasCaption ? "1" : "0") +
                ", presDuration = " + pres.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", presIsEdited = " + (pres.IsEdited ? "1" : "0") + ", presEditStart = " + pres.EditStart.ToString() + ", presEditEnd = " + pres.EditEnd.ToString() +
                ", presIsFavorite = " + (pres.IsFavorite ? "1" : "0") + ", langID = " + sql.sqlGUID(pres.LangID);
            // The row is targeted by the id already in the list, not by pres.ID.
            sqlSelect += " WHERE presID = " + sql.sqlGUID(_presentation[index].ID);

            // The list entry is changed only after the database update affects at least one row.
            if (sql.ExecuteCommand(sqlSelect) > 0)
            {
                //update presentation to list
                _presentation[index].InternalPresentation.Copy(pres);

                dbConnection.ClearCache();

                //success
                return true;
            }

            //update failed - exit
            return false;
        }

        /// <summary>
        /// Deletes the presentation at a list position only when no playlist item references it. A
        /// null reader also blocks the delete.
        /// </summary>
        public Boolean Delete(int index)
        {
            if (index >= _presentation.Count)
                return false;

            //check to see if presentation is used in a playlist
            String sqlSelect = "SELECT * FROM AquariumPlaylistItems WHERE presID = " + sql.sqlGUID(_presentation[index].ID);
            System.Data.DataTableReader recordset = sql.OpenRecordset(sqlSelect, false);
            if (recordset == null || recordset.HasRows)
            {
                //record exists
                return false;
            }

            //No associated records so delete
            sqlSelect = "DELETE FROM AquariumPresentation WHERE presID = " + sql.sqlGUID(_presentation[index].ID);

            // The list entry is removed only after the database row is gone, so later indexes
            // shift down by one.
            if (sql.ExecuteCommand(sqlSelect) > 0)
            {
                //delete from list
                _presentation.RemoveAt(index);

                dbConnection.ClearCache();

                //success
                return true;
            }

            //delete failed - exit
            return false;
        }

        /// <summary>
        /// Same rule as Delete(int) but by id; the in-memory list is left unchanged even if it
        /// holds this id.
        /// </summary>
        public Boolean Delete(String id)
        {
            //check to see if presentation is used in a playlist
            String sqlSelect = "SELECT * FROM AquariumPlaylistItems WHERE presID = " + sql.sqlGUID(id);
            System.Data.DataTableReader recordset = sql.OpenRecordset(sqlSelect, false);
            if (recordset == null || recordset.HasRows)
            {
                //record exists
                return false;
            }

            //No associated records so delete
            sqlSelect = "DELETE FROM AquariumPresentation WHERE presID = " + sql.sqlGUID(id);

            if (sql.ExecuteCommand(sqlSelect) > 0)
            {
                dbConnection.ClearCache();

                //success
                return true;
            }

            //delete failed - exit
            return false;
        }

        /// <summary>
        /// Returns false when no caption rows existed, because success requires at least one
        /// deleted row.
        /// </summary>
        public Boolean DeleteCloseCaptions(String id)
        {
            String sqlSelect = "DELETE FROM AquariumCaptions WHERE presID = " + sql.sqlGUID(id);

            if (sql.ExecuteCommand(sqlSelect) > 0)
            {
                dbConnection.ClearCache();

                //success
                return true;
            }

            //delete failed - exit
            return false;
        }

        /// <summary>
        /// Cuts stored file names for presentations and playlist items down to the text after their
        /// last backslash; for example "dir\clip.mp4" becomes "clip.mp4". Returns true if anything
        /// was rewritten.
        /// </summary>
        public static bool FixPaths()
        {
            bool ret = false;
            // A fresh list has no playlist id, so Load uses the all-presentations shape and, with
            // excludeHidden true, skips hidden and Dolphin-image rows.
            AquariumPresentationList plist = new AquariumPresentationList();
            // In T-SQL LIKE a backslash is an ordinary character, so these patterns match any
            // value containing one.
            String whereClause = "WHERE presMoviefile LIKE '%\\%' OR presThumbFile LIKE '%\\%' OR presImageFile LIKE '%\\%'";
            plist.Load(whereClause, true);
            for (int i = 0; i < plist.Presentations.Count; i++)
            {
                bool update = false;
                Presentation pres = plist.Presentations[i];
                // Each of the three file columns is trimmed separately, and the row is saved once
                // if any changed.
                if (pres.ImageFileRaw.LastIndexOf('\\') >= 0) { update = true; pres.ImageFileRaw = pres.ImageFileRaw.Substring(pres.ImageFileRaw.LastIndexOf('\\') + 1); }
                if (pres.MovieFileRaw.LastIndexOf('\\') >= 0) { update = true; pres.MovieFileRaw = pres.MovieFileRaw.Substring(pres.MovieFileRaw.LastIndexOf('\\') + 1); }
                if (pres.ThumbFileRaw.LastIndexOf('\\') >= 0) { update = true; pres.ThumbFileRaw = pres.ThumbFileRaw.Substring(pres.ThumbFileRaw.LastIndexOf('\\') + 1); }

                if (update)
                {
                    pres.SaveToDB();
                    ret = true;
                }
            }

            // Playlist item file names containing a backslash are loaded and trimmed the same way.
            dbAquariumPlaylistItems pliFixes = new dbAquariumPlaylistItems("WHERE plitemFilename LIKE '%\\%'", "");
            for (int i = 0; i < pliFixes.Rows.Count; i ++)
            {
                dbAquariumPlaylistItem pli = pliFixes.Rows[i];
                pli.Filename = pli.Filename.Substring(pli.Filename.LastIndexOf('\\') + 1);
                // ret becomes true for each playlist row, whatever Update returns.
                pliFixes.Update(i, pli);
                ret = true;
            }
            return ret;
        }

        #endregion
    }
}
