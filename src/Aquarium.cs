/*
 * Two list classes each build one SQL SELECT from the query properties the caller has set, run it,
 * and fill an in-memory list of diagnoses or treatments. The same classes then insert, update and
 * delete rows and keep that list in step. A caller sets ID, presentation, search, playlist or
 * filter properties and then calls Load; a set ID property takes precedence over the others. Names
 * come from the column chosen by DolphinSettings.GetLocaleColumnID(), and the plain name column is
 * the fallback. Index-based Update and Delete act on positions in the list that Load produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Imaging.SQL
{
    /// <summary>
    /// Holds the diagnoses that match the current query properties. The properties persist between
    /// Load calls, so a value left over from an earlier query still narrows the next one until it
    /// is reset to an empty string.
    /// </summary>
    public class AquariumDiagnosisList : SQLTable
    {
        private string _search = "";
        private string _playlistID = "";
        /// <summary>
        /// Load rebuilds this list, Insert appends to it, Update edits entries in place and Delete
        /// removes them, so positions after a deleted entry shift down by one.
        /// </summary>
        private List<Diagnosis> _diagnosis;
        private string _diagID = "";
        private string _presID = "";
        private bool _isSearching;
        public List<Diagnosis> Diagnoses { get { return _diagnosis; } }
        public string Search { get { return _search; } set { _search = value; } }
        public string PlaylistID { get { return _playlistID; } set { _playlistID = value; } }
        public bool IsSearching { get { return _isSearching; } set { _isSearching = value; } }
        public string DiagnosisID { get { return _diagID; } set { _diagID = value; } }
        public string PresentationID { get { return _presID; } set { _presID = value; } }
        /// <summary>
        /// When true, each presentation-based subquery also requires presSurgeryOnly = 1 or a
        /// nonzero presExternal.
        /// </summary>
        public bool IsSurgeryOnly { get; set; }

        public AquariumDiagnosisList()
        {
            _diagnosis = new List<Diagnosis>();
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside an N'...' literal, and turns null
        /// into an empty string. Example: it's becomes it''s.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds the list from a single query and returns true whether or not any rows came
        /// back, so callers judge the result only by Diagnoses.Count.
        /// </summary>
        public bool Load()
        {
            // Clearing first stops results from an earlier Load from mixing with the new ones.
            _diagnosis.Clear();
            // Records whether a WHERE has already been written, so the playlist clause knows
            // whether to open with WHERE or to join with AND.
            bool searching = false;
            // Column 1 is the localized name and column 3 aliases the base diagName column; the
            // reading loop falls back to column 3 when column 1 is blank.
            string sql = "SELECT diagID, diagName" + DolphinSettings.GetLocaleColumnID() + ", diagExternal, diagName diagName_english "
                + "FROM AquariumDiagnosis ";
            // Precedence is diagnosis ID, then presentation ID, then search and playlist together.
            // The first two branches ignore Search, PlaylistID and IsSurgeryOnly.
            if (_diagID != "")
            {
                sql += "WHERE diagID = " + sqlGUID(_diagID);
            }
            else if (_presID != "")
            {
                sql += "WHERE diagID IN (SELECT diagID FROM AquariumDiagPresentation WHERE presID = " + sqlGUID(_presID) + ")";
            }
            else
            {
                if (_search != "")
                {
                    searching = true;
                    string search = EscapeLiteral(_search);
                    // A search ending in " i" or " ii" also excludes text where the term is
                    // followed by another i. So "class i" matches "class i" but not "class ii",
                    // and "class ii" does not match "class iii". Matching is case-insensitive on
                    // the C# side.
                    if (_search.EndsWith(" i", StringComparison.CurrentCultureIgnoreCase)
                        || _search.EndsWith(" ii", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A diagnosis qualifies through any of three routes: its own name, the
                        // name of a linked treatment, or the description or keywords of a linked
                        // presentation.
                        sql += "WHERE ((diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND diagName" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%')";
                        sql += " OR diagID IN (SELECT diagID FROM AquariumDiagTreatment WHERE treatID IN (SELECT treatID FROM AquariumTreatment WHERE treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND treatname" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'))";
                        // The presentation route skips rows with presHidden = 1 or
                        // presDolphinImage = 1. When IsSurgeryOnly is set, it also applies the
                        // surgery-only test.
                        sql += " OR diagID IN (SELECT diagID FROM AquariumDiagPresentation WHERE presID IN (SELECT presID FROM AquariumPresentation WHERE (presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%') AND presHidden <> 1 AND presDolphinImage <> 1 AND presDescription" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%' AND presKeywords" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " : "") + ")))";
                    }
                    else
                    {
                        // A plain search uses the same three routes without the trailing-i
                        // exclusion.
                        sql += "WHERE (diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'";
                        sql += " OR diagID IN (SELECT diagID FROM AquariumDiagTreatment WHERE treatID IN (SELECT treatID FROM AquariumTreatment WHERE treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'))";
                        sql += " OR diagID IN (SELECT diagID FROM AquariumDiagPresentation WHERE presID IN (SELECT presID FROM AquariumPresentation WHERE (presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%') AND presHidden <> 1 AND presDolphinImage <> 1" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " : "") + ")))";
                    }
                }
                // The playlist restriction is ANDed onto the search clause, so together they
                // narrow the result rather than widen it.
                if (_playlistID != "")
                {
                    string script = "";
                    if (!searching)
                        sql += "WHERE ";
                    else
                        sql += " AND ";
                    searching = true;
                    // When GetLibraryScript succeeds, its script is placed inside an IN (...) list
                    // of presentation IDs. Otherwise the query uses the playlist's own rows in
                    // AquariumPlaylistItems.
                    if (dbAquariumPlaylists.GetLibraryScript(_playlistID, false, out script))
                    {
                        // For these two library kinds, the query joins AquariumPresentation so
                        // that the surgery-only test can read presentation columns next to the
                        // script's IDs.
                        if (dbAquariumPlaylists.IsRecentlyPlayedLibrary(_playlistID) || dbAquariumPlaylists.IsPatientSharesLibrary(_playlistID))
                        {
                            sql += "(diagID IN (SELECT diagID FROM AquariumDiagPresentation ADP JOIN AquariumPresentation AP ON ADP.presID = AP.presID WHERE ADP.presID IN (" + script + ")" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0)" : "") + "))";
                        }
                        else
                        {
                            sql += "(diagID IN (SELECT diagID FROM AquariumDiagPresentation WHERE presID IN (" + script + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " : "") + ")))";
                        }
                    }
                    else
                        sql += "(diagID IN (SELECT diagID FROM AquariumDiagPresentation WHERE presID IN (SELECT API.presID FROM AquariumPlaylistItems API JOIN AquariumPresentation AP ON API.presID = AP.presID WHERE playlistID = " + sqlGUID(_playlistID) + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0)" : "") + ")))";
                }
            }

            // The ORDER BY goes after every branch, so results are always sorted by diagOrder.
            sql += " ORDER BY diagOrder";
            System.Data.DataTableReader rs = OpenRecordset(sql);
            // A null reader or an empty result leaves the list empty, without even the All entry.
            if (rs != null && rs.HasRows)
            {
                // The first entry is a placeholder named All with an empty ID. Row n of the result
                // therefore lands at list index n+1, and Update and Delete by index treat the
                // placeholder like any other entry.
                _diagnosis.Add(new Diagnosis("", "All", false));

                while (rs.Read())
                {
                    // A blank localized name falls back to the base name. For example, if column 1
                    // holds only spaces, column 3's value is shown instead.
                    string diagname = rs.IsDBNull(1) ? "" : rs.GetString(1);
                    if (diagname.Trim().Length == 0)
                    {
                        diagname = rs.IsDBNull(3) ? "" : rs.GetString(3);
                    }
                    // diagExternal is read as a byte. Any nonzero value counts as external, and
                    // NULL counts as not external.
                    bool isExternal = rs.IsDBNull(2) ? false : rs.GetByte(2) != 0;
                    Diagnosis diagnosis = new Diagnosis(rs.GetGuid(0).ToString(), diagname, isExternal);
                    _diagnosis.Add(diagnosis);
                }
            }
            return true;
        }

        /// <summary>
        /// Refuses an empty name. If the name already exists in the locale column, it copies that
        /// row's ID into diag and returns false; a null reader also returns false. On success, diag
        /// receives a new GUID and is appended to the list.
        /// </summary>
        public bool Insert(Diagnosis diag)
        {
            if (diag.Name == "")
                return false;
            string sql = "SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " = N" + sqlString(diag.Name);
            System.Data.DataTableReader rs = OpenRecordset(sql);
            if (rs == null || rs.HasRows)
            {
                if (rs != null && rs.Read())
                {
                    diag.ID = rs.GetGuid(0).ToString();
                }
                return false;
            }
            // The ID is generated here so it can be assigned to diag only after the insert reports
            // an affected row.
            string id = Guid.NewGuid().ToString();
            sql = "INSERT INTO AquariumDiagnosis (diagID, diagName" + DolphinSettings.GetLocaleColumnID() + ", diagExternal) ";
            sql += "VALUES (" + sqlGUID(id) + ", N" + sqlString(diag.Name) + ", " + (diag.IsExternal ? "1" : "0") + ")";
            if (ExecuteCommand(sql) > 0)
            {
                diag.ID = id;
                _diagnosis.Add(diag);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes diag's name and external flag to the row whose ID sits at index in the list, and
        /// on success copies those values into that entry. diag's own ID is not used. Only an index
        /// at or past Count is rejected up front.
        /// </summary>
        public bool Update(int index, Diagnosis diag)
        {
            if (index >= _diagnosis.Count)
                return false;
            string sql = "UPDATE AquariumDiagnosis SET diagName" + DolphinSettings.GetLocaleColumnID() + " = N" + sqlString(diag.Name) + ", diagExternal = " + (diag.IsExternal ? "1" : "0");
            sql += " WHERE diagID = " + sqlGUID(_diagnosis[index].ID);
            if (ExecuteCommand(sql) > 0)
            {
                _diagnosis[index].Name = diag.Name;
                _diagnosis[index].IsExternal = diag.IsExternal;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the list entry only when the delete reports an affected row, so a failed delete
        /// leaves the list unchanged.
        /// </summary>
        public bool Delete(int index)
        {
            if (index >= _diagnosis.Count)
                return false;
            string sql = "DELETE FROM AquariumDiagnosis WHERE diagID = " + sqlGUID(_diagnosis[index].ID);
            if (ExecuteCommand(sql) > 0)
            {
                _diagnosis.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes by ID without touching the list, so a loaded list still shows the item until the
        /// next Load.
        /// </summary>
        public bool Delete(string id)
        {
            string sql = "DELETE FROM AquariumDiagnosis WHERE diagID = " + sqlGUID(id);
            return (ExecuteCommand(sql) > 0);
        }

    }

    /// <summary>
    /// Follows the same pattern as the diagnosis list, plus Filter. Filter keeps only treatments
    /// linked to a diagnosis whose locale-column name equals it exactly; an empty Filter or "All"
    /// means no restriction.
    /// </summary>
    public class AquariumTreatmentList : SQLTable
    {
        private string _treatID = "";
        private string _diagID = "";
        private string _presID = "";
        private string _search = "";
        private string _playlistID = "";
        private string _filter = "";
        private List<Treatment> _treatment;
        private bool _isSearching;
        public List<Treatment> Treatments { get { return _treatment; } }
        public string TreatmentID { get { return _treatID; } set { _treatID = value; } }
        public string DiagnosisID { get { return _diagID; } set { _diagID = value; } }
        public string PresentationID { get { return _presID; } set { _presID = value; } }
        public string Search { get { return _search; } set { _search = value; } }
        public string PlaylistID { get { return _playlistID; } set { _playlistID = value; } }
        public bool IsSearching { get { return _isSearching; } set { _isSearching = value; } }
        public string Filter { get { return _filter; } set { _filter = value; } }
        public bool IsSurgeryOnly { get; set; }

        public AquariumTreatmentList()
        {
            _treatment = new List<Treatment>();
        }

        private static string EscapeLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the WHERE body in tempfilter so its parts can be joined with AND, and adds the
        /// WHERE keyword only when something was written. Always returns true.
        /// </summary>
        public bool Load()
        {
            // This matches the name of the placeholder that Load puts first, so passing that
            // entry's name as Filter turns filtering off.
            string All = "All";
            _treatment.Clear();
            string sql = "SELECT treatID, treatName" + DolphinSettings.GetLocaleColumnID() + ", treatExternal, treatName treatName_english FROM AquariumTreatment ";
            // Precedence is treatment ID, then diagnosis ID, then presentation ID, then filter,
            // search and playlist combined.
            if (_treatID != "")
            {
                sql += "WHERE treatID = " + sqlGUID(_treatID);
            }
            else if (_diagID != "")
            {
                sql += "WHERE treatID IN (SELECT treatID FROM AquariumDiagTreatment WHERE diagID = " + sqlGUID(_diagID) + ")";
            }
            else if (_presID != "")
            {
                sql+="WHERE treatID IN (SELECT treatID FROM AquariumTreatPresentation WHERE presID = " + sqlGUID(_presID) + ")";
            }
            else
            {
                string tempfilter = "";
                // The filter uses = rather than LIKE, so "Class II" matches only a diagnosis named
                // exactly that.
                if (_filter != "" && _filter != All)
                {
                    tempfilter = " treatID IN (SELECT treatID FROM AquariumDiagTreatment WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " = N'" + EscapeLiteral(_filter) + "'))";
                }
                if (_search != "")
                {
                    string search = EscapeLiteral(_search);
                    if (tempfilter != "")
                        tempfilter += " AND ";
                    // Uses the same trailing " i"/" ii" rule as the diagnosis search. Here the
                    // three routes are the treatment name, linked diagnosis names and linked
                    // presentations.
                    if (_search.EndsWith(" i", StringComparison.CurrentCultureIgnoreCase)
                        || _search.EndsWith(" ii", StringComparison.CurrentCultureIgnoreCase))
                    {
                        tempfilter += " ((treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND treatName" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%')";
                        tempfilter += " OR treatID IN (SELECT treatID FROM AquariumDiagTreatment WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' AND diagName" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'))";
                        tempfilter += " OR treatID IN (SELECT treatID FROM AquariumTreatPresentation WHERE presID IN (SELECT presID FROM AquariumPresentation WHERE (presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%') AND presHidden <> 1 AND presDolphinImage <> 1 AND presDescription" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%' AND presKeywords" + DolphinSettings.GetLocaleColumnID() + " NOT LIKE N'%" + search + "i%'" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " : "") + ")))";
                    }
                    else
                    {
                        tempfilter += " (treatName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'";
                        tempfilter += " OR treatID IN (SELECT treatID FROM AquariumDiagTreatment WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%'))";
                        tempfilter += " OR treatID IN (SELECT treatID FROM AquariumTreatPresentation WHERE presID IN (SELECT presID FROM AquariumPresentation WHERE (presDescription" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%' OR presKeywords" + DolphinSettings.GetLocaleColumnID() + " LIKE N'%" + search + "%') AND presHidden <> 1 AND presDolphinImage <> 1" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " : "") + ")))";
                    }
                }
                // The playlist clause leaves parentheses open; the filter step below closes them.
                if (_playlistID != "")
                {
                    if (tempfilter != "")
                        tempfilter += " AND ";
                    string script = "";
                    bool recently = false;
                    if(dbAquariumPlaylists.GetLibraryScript(_playlistID, false, out script))
                    {
                        if (dbAquariumPlaylists.IsRecentlyPlayedLibrary(_playlistID) || dbAquariumPlaylists.IsPatientSharesLibrary(_playlistID))
                        {
                            // Sets recently because AquariumPresentation is aliased AP here, and
                            // the later filter must then name AP.presID. The join casts AP.presID
                            // to uniqueidentifier before comparing.
                            tempfilter += " (treatID IN (SELECT treatID FROM AquariumTreatPresentation ATP JOIN AquariumPresentation AP ON ATP.presID = cast(AP.presID as uniqueidentifier) WHERE AP.presID IN (" + script + ")" + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0)" : "");
                            recently = true;
                        }
                        else
                        {
                            tempfilter += " (treatID IN (SELECT treatID FROM AquariumTreatPresentation WHERE presID IN (" + script + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0)" : "") + ")";
                        }
                    }
                    else
                        tempfilter += " (treatID IN (SELECT treatID FROM AquariumTreatPresentation WHERE presID IN (SELECT API.presID FROM AquariumPlaylistItems API JOIN AquariumPresentation AP ON API.presID = AP.presID WHERE playlistID = " + sqlGUID(_playlistID) + (this.IsSurgeryOnly ? " AND (presSurgeryOnly = 1 OR presExternal <> 0) " :"")+")";
                    // With a filter, the playlist subquery gets one more condition: presentations
                    // linked to the named diagnosis. That condition's closing parentheses also
                    // close the clause; without a filter, "))" closes it.
                    if (_filter != "" && _filter != All)
                    {
                        tempfilter += "AND " + (recently ? "AP.presID" : "presID") + " IN (SELECT presID FROM AquariumDiagPresentation WHERE diagID IN (SELECT diagID FROM AquariumDiagnosis WHERE diagName" + DolphinSettings.GetLocaleColumnID() + " = N'" + EscapeLiteral(_filter) + "'))))";
                    }
                    else
                    {
                        tempfilter += "))";
                    }
                }
                // With no filter, search or playlist, no WHERE is added and every treatment loads.
                if (tempfilter != "")
                    sql += "WHERE " + tempfilter;
            }
            // Sorted by the localized name, so the order can differ between locales.
            sql += " ORDER BY treatName" + DolphinSettings.GetLocaleColumnID();
            System.Data.DataTableReader rs = OpenRecordset(sql);
            // As with diagnoses, an All placeholder with an empty ID takes index 0 only when rows
            // exist.
            if (rs != null && rs.HasRows)
            {
                _treatment.Add(new Treatment("", "All", false));

                while (rs.Read())
                {
                    // A blank localized name falls back to the base treatName column aliased as
                    // column 3.
                    string realtreatname = rs.IsDBNull(1) ? "" : rs.GetString(1);
                    if (realtreatname.Trim().Length == 0)
                    {
                        realtreatname = rs.IsDBNull(3) ? "" : rs.GetString(3);
                    }
                    // Any nonzero treatExternal byte counts as external, and NULL counts as not
                    // external.
                    bool isExternal = rs.IsDBNull(2) ? false : rs.GetByte(2) != 0;
                    Treatment treat = new Treatment(rs.GetGuid(0).ToString(), realtreatname, isExternal);
                    _treatment.Add(treat);
                }
            }
            return true;
        }

        /// <summary>
        /// Refuses an empty name. A duplicate locale-column name copies the existing ID into treat
        /// and returns false; on success, treat receives a new GUID and is appended.
        /// </summary>
        public bool Insert(Treatment treat)
        {
            if (treat.Name == "")
                return false;
            string sql = "SELECT treatID FROM AquariumTreatment WHERE treatName" + DolphinSettings.GetLocaleColumnID() + " = N" + sqlString(treat.Name);
            System.Data.DataTableReader rs = OpenRecordset(sql);
            if (rs == null || rs.HasRows)
            {
                if (rs != null && rs.Read())
                {
                    treat.ID = rs.GetGuid(0).ToString();
                }
                return false;
            }
            string id = Guid.NewGuid().ToString();
            sql = "INSERT INTO AquariumTreatment (treatID, treatName" + DolphinSettings.GetLocaleColumnID() + ", treatExternal) ";
            sql += "VALUES (" + sqlGUID(id) + ", N" + sqlString(treat.Name) + ", " + (treat.IsExternal ? "1" : "0") + ")";
            if (ExecuteCommand(sql) > 0)
            {
                treat.ID = id;
                _treatment.Add(treat);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the row identified by the ID at index in the list, and mirrors the new name and
        /// flag into that entry only when a row changed.
        /// </summary>
        public bool Update(int index, Treatment treat)
        {
            if (index >= _treatment.Count)
                return false;
            string sql = "UPDATE AquariumTreatment SET treatName" + DolphinSettings.GetLocaleColumnID() + " = N" + sqlString(treat.Name) + ", treatExternal = " + (treat.IsExternal ? "1" : "0");
            sql += " WHERE treatID = " + sqlGUID(_treatment[index].ID);
            if (ExecuteCommand(sql) > 0)
            {
                _treatment[index].Name = treat.Name;
                _treatment[index].IsExternal = treat.IsExternal;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the list entry only after the delete reports an affected row; later entries
        /// shift down by one.
        /// </summary>
        public bool Delete(int index)
        {
            if (index >= _treatment.Count)
                return false;
            string sql = "DELETE FROM AquariumTreatment WHERE treatID = " + sqlGUID(_treatment[index].ID);
            if (ExecuteCommand(sql) > 0)
            {
                _treatment.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes by ID only; any loaded list keeps the entry until it is reloaded.
        /// </summary>
        public bool Delete(string id)
        {
            string sql = "DELETE FROM AquariumTreatment WHERE treatID = " + sqlGUID(id);
            return (ExecuteCommand(sql) > 0);
        }
    }


}
