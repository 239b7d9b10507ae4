/*
 * Lists playlists for the Aquarium screens. It mixes fixed built-in libraries, named by
 * LIBRARY_ID, with user playlists from the AquariumPlaylists table. Static members map library
 * indexes to names, read and write the default-library option through dbApplicationOptions, and
 * build the SELECT that picks a library's presentations. An instance's Load puts the built-in
 * libraries first and then the table rows, reading one name and description column per locale
 * culture. Insert and Update write only the current locale's columns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Imaging.SQL
{
    public class dbAquariumPlaylists : SQLTable
    {
        private List<dbAquariumPlaylist> _rows;
        /// <summary>
        /// The numeric values 0 to 11 are the indexes used by GetLibraryName, DefaultLibraryIndex
        /// and the loops in Load and IsLibrary. LIB_SHAREDMEDIA must stay last so that
        /// GetLibraryCount drops only it.
        /// </summary>
        private enum LIBRARY_ID
        {
            LIB_ALLDOLPHINMEDIA = 0,
            LIB_ORTHO,
            LIB_SURGERY,
            LIB_PEDO,
            LIB_MANUFACTURER,
            LIB_CUSTOM,
            LIB_EVERYTHING,
            LIB_FAVORITES,
            LIB_HIDDEN,
            LIB_RECENTLYADDED,
            LIB_RECENTLYPLAYED,
            LIB_SHAREDMEDIA
        };
        /// <summary>
        /// Library name last read by the DefaultLibraryIndex getter. Only that getter sets it, and
        /// the setter compares against it.
        /// </summary>
        private static string _defaultLibraryId = "";

        /// <summary>
        /// Each name equals its enum member's own name, and Load uses it as the ID, name and
        /// description of the built-in rows.
        /// </summary>
        private static Dictionary<LIBRARY_ID, string> strLibraries = new Dictionary<LIBRARY_ID,string>()
        { 
         {LIBRARY_ID.LIB_ALLDOLPHINMEDIA,"LIB_ALLDOLPHINMEDIA"},
         {LIBRARY_ID.LIB_ORTHO, "LIB_ORTHO"},
         {LIBRARY_ID.LIB_SURGERY,"LIB_SURGERY"},
         {LIBRARY_ID.LIB_PEDO,"LIB_PEDO"},
         {LIBRARY_ID.LIB_MANUFACTURER,"LIB_MANUFACTURER"},
         {LIBRARY_ID.LIB_CUSTOM,"LIB_CUSTOM"},
         {LIBRARY_ID.LIB_EVERYTHING,"LIB_EVERYTHING"},
         {LIBRARY_ID.LIB_FAVORITES,"LIB_FAVORITES"},
         {LIBRARY_ID.LIB_HIDDEN,"LIB_HIDDEN"},
         {LIBRARY_ID.LIB_RECENTLYADDED,"LIB_RECENTLYADDED"},
         {LIBRARY_ID.LIB_RECENTLYPLAYED,"LIB_RECENTLYPLAYED"},
         {LIBRARY_ID.LIB_SHAREDMEDIA,"LIB_SHAREDMEDIA"}
        };

        /// <summary>
        /// Turns a library name into its enum value through a culture-sensitive CompareTo against
        /// each stored name. Gives -1 for any other string, such as a stored playlist's GUID.
        /// </summary>
        private static int GetLibraryIndex(string libName)
        {
            foreach (KeyValuePair<LIBRARY_ID, string> pair in strLibraries) 
            {
                if (libName.CompareTo(GetLibraryName((int)pair.Key)) == 0)
                    return (int)pair.Key;
            }

            return -1;
        }

        /// <summary>
        /// Default library kept as the text value of the AQDefaultLib option, not as a number.
        /// </summary>
        public static int DefaultLibraryIndex
        {
            get 
            {
                // Loading the option also caches its value in _defaultLibraryId. An option whose
                // value is "" or matches no library gives -1.
                dbApplicationOptions rs = new dbApplicationOptions("WHERE aoKey = 'AQDefaultLib'", "");
                if (rs != null && rs.Rows != null && rs.Rows.Count > 0)
                {
                    List<dbApplicationOption> lstOption = rs.Rows;
                    String libName = lstOption[0].Value;
                    _defaultLibraryId = libName;

                    foreach (KeyValuePair<LIBRARY_ID, string> pair in strLibraries)
                    {
                        if (libName.CompareTo(pair.Value) == 0)
                            return (int)pair.Key;
                    }
                }

                return -1;
            }
            set
            {
                String libraryName = "";

                // An index outside 0 to 11 leaves the name "", which clears the default.
                if (value >= 0 && value < strLibraries.Count)
                {
                    foreach (KeyValuePair<LIBRARY_ID, string> pair in strLibraries)
                    {
                        if ((int)pair.Key == value)
                        {
                            libraryName = pair.Value;
                            break;
                        }
                    }
                }

                dbApplicationOption newOption = new dbApplicationOption("", "AQDefaultLib", libraryName, 1, "Aquarium Default Library Name");

                dbApplicationOptions rs = new dbApplicationOptions("WHERE aoKey = 'AQDefaultLib'", "");
                if (rs != null && rs.Rows != null && rs.Rows.Count > 0)
                {
                    // Choosing again the library the getter last reported stores "", which toggles
                    // the default off. For example, after the getter returns 2 ("LIB_SURGERY"),
                    // setting 2 writes "" and the next get returns -1. The check depends on the
                    // getter having run first, and this setter does not refresh _defaultLibraryId.
                    if (_defaultLibraryId.Length > 0 && libraryName == _defaultLibraryId)
                        newOption.Value = "";

                    // The key matches the loaded row's key, so Update is allowed to change the
                    // value.
                    rs.Update(0, newOption);
                }
                else
                {
                    rs.Insert(newOption);
                }
            }
        }
        /// <summary>
        /// Returns the count with a leading space, such as " (12)". A built-in library counts the
        /// presentations AquariumPresentationList loads for that name, and a stored playlist counts
        /// its rows in AquariumPlaylistItems.
        /// </summary>
        public static string GetLibraryItemsCount(string name, string id, bool internalLibrary)
        {
            if (internalLibrary == true)
            {
                AquariumPresentationList aPL = new AquariumPresentationList();
                aPL.PlaylistID = name;
                aPL.Load();
                List<Presentation> lstPresos = aPL.Presentations;
                return " (" + lstPresos.Count.ToString() + ")";
            }
            else
            {
                dbAquariumPlaylistItems rs = new dbAquariumPlaylistItems("WHERE playlistID = " + sql.sqlString(id), "");
                return " (" + rs.Rows.Count.ToString() + ")";
            }
        }

        public static string GetLibraryTooltip(string name)
        {
            return "";
        }

        /// <summary>
        /// Gives 12, or 11 when no patient is selected. Since LIB_SHAREDMEDIA has value 11, loops
        /// from 0 to this count leave it out.
        /// </summary>
        public static int GetLibraryCount()
        {
            int count = strLibraries.Count;
            if (!ShowPatientShares)
                count--;

            return count;
        }

        public static int GetPatientSharesIndex()
        {
            return (int)LIBRARY_ID.LIB_SHAREDMEDIA;
        }

        /// <summary>
        /// Any int can be cast to the enum, so an index with no entry falls to TryGetValue failing
        /// and returns "".
        /// </summary>
        public static string GetLibraryName(int index)
        {
            string name;
            if (strLibraries.TryGetValue((LIBRARY_ID)index, out name))
                return name;
            return "";
        }

        public static String GetRecentlyPlayedLibraryName()
        {
            return GetLibraryName((int)LIBRARY_ID.LIB_RECENTLYPLAYED);
        }

        /// <summary>
        /// Any string the Guid constructor rejects, null included, gives false.
        /// </summary>
        public static bool IsGUID(string test)
        {
            try
            {
                Guid guid = new Guid(test);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The presentation condition of each library that selects on AquariumPresentation.
        /// </summary>
        private static Dictionary<LIBRARY_ID, string> libraryConditions = new Dictionary<LIBRARY_ID, string>()
        {
         {LIBRARY_ID.LIB_ALLDOLPHINMEDIA, "presExternal = 0"},
         {LIBRARY_ID.LIB_ORTHO, "presOrthoOnly = 1"},
         {LIBRARY_ID.LIB_SURGERY, "presSurgeryOnly = 1"},
         {LIBRARY_ID.LIB_PEDO, "presPedoOnly = 1"},
         {LIBRARY_ID.LIB_MANUFACTURER, "presManufacturer = 1"},
         {LIBRARY_ID.LIB_CUSTOM, "presExternal = 1 AND presManufacturer = 0"},
         {LIBRARY_ID.LIB_EVERYTHING, "1 = 1"},
         {LIBRARY_ID.LIB_FAVORITES, "presIsFavorite = 1"},
         {LIBRARY_ID.LIB_HIDDEN, "presHidden = 1"},
         {LIBRARY_ID.LIB_RECENTLYADDED, "presDateAdded >= DATEADD(day, -30, GETDATE())"}
        };

        /// <summary>
        /// False for a stored playlist. For a built-in library the query selects its presentation
        /// IDs and ends in a WHERE condition, so callers can append "AND ...". All but Hidden and
        /// Everything leave out hidden and patient-image presentations. Recently Played
        /// gives "" when loadingPresentations, as the caller writes its own log SELECT after it.
        /// </summary>
        public static bool GetLibraryScript(string name, bool loadingPresentations, out string query)
        {
            query = "";
            int index = GetLibraryIndex(name);
            // Unknown names, such as a stored playlist's GUID, return false with query left "".
            if (index < 0)
                return false;

            if (index == (int)LIBRARY_ID.LIB_RECENTLYPLAYED)
            {
                if (!loadingPresentations)
                    query = "SELECT presID FROM AquariumPresentation WHERE presID IN (SELECT dlOldID FROM DatabaseLog WHERE ltCode IN ('AQPLAY','AQFINISH'))";
            }
            else if (index == (int)LIBRARY_ID.LIB_SHAREDMEDIA)
                query = "SELECT presID FROM AquariumShares WHERE patID = " + sql.sqlGUID(Presentation.PatientGUID);
            else
            {
                // For example, LIB_ORTHO gives "SELECT presID FROM AquariumPresentation WHERE
                // presOrthoOnly = 1 AND presHidden <> 1 AND presDolphinImage <> 1". A new library
                // would need an entry in libraryConditions or its own branch here, or this lookup
                // throws.
                query = "SELECT presID FROM AquariumPresentation WHERE " + libraryConditions[(LIBRARY_ID)index];
                if (index != (int)LIBRARY_ID.LIB_HIDDEN && index != (int)LIBRARY_ID.LIB_EVERYTHING)
                    query += " AND presHidden <> 1 AND presDolphinImage <> 1";
            }

            return true;
        }

        /// <summary>
        /// Uses GetLibraryCount, so "LIB_SHAREDMEDIA" counts as a library only while a patient is
        /// selected. The comparison is exact and case-sensitive.
        /// </summary>
        public static bool IsLibrary(string playlistID)
        {
            for (int lib = 0; lib < GetLibraryCount(); lib++)
            {
                if (playlistID == GetLibraryName(lib))
                    return true;
            }

            return false;
        }

        public static bool IsEverythingLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName((int)LIBRARY_ID.LIB_EVERYTHING));
        }

        public static bool IsHiddenLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName((int)LIBRARY_ID.LIB_HIDDEN));
        }

        public static bool IsFavoritesLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName((int)LIBRARY_ID.LIB_FAVORITES));
        }
        public static bool IsRecentlyPlayedLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName((int)LIBRARY_ID.LIB_RECENTLYPLAYED));
        }

        public static bool IsAllDolphinMediaLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName((int)LIBRARY_ID.LIB_ALLDOLPHINMEDIA));
        }

        public static bool IsPatientSharesLibrary(string playlistID)
        {
            return (playlistID == GetLibraryName(GetPatientSharesIndex()));
        }

        /// <summary>
        /// Only the Hidden, Favorites and patient-shares libraries accept a drop.
        /// </summary>
        public static bool CanDrop(string playlistID)
        {
            return IsHiddenLibrary(playlistID) ||
                   IsFavoritesLibrary(playlistID) ||
                   IsPatientSharesLibrary(playlistID);
        }

        /// <summary>
        /// True whenever Presentation.PatientGUID is not Guid.Empty.
        /// </summary>
        public static bool ShowPatientShares
        {
            get
            {
                return (Presentation.PatientGUID == Guid.Empty) ? false : true;
            }
        }

        public dbAquariumPlaylists()
        {
            _rows = new List<dbAquariumPlaylist>();
        }

        public dbAquariumPlaylists(string where, string orderby)
        {
            _rows = new List<dbAquariumPlaylist>();
            this.Load(where, orderby);
        }

        public bool Load(string where, string orderby)
        {
            _rows.Clear();

            String thisName;

            // Built-in libraries are added only for an unfiltered load and always come before
            // table rows, whatever the ORDER BY. Their last constructor argument is true, and for
            // table rows it is false.
            if (where == "")
            {
                for(int lib = 0; lib < GetLibraryCount(); lib++)
                {
                    thisName = GetLibraryName(lib);

                    _rows.Add(new dbAquariumPlaylist(thisName, thisName, thisName, lib, false, true));
                }
            }

            string strSQL = "SELECT playlistID, playlistName, playlistDescription, playlistIndex, playlistDefault";
            string localizedStr = "";

            // Puts the localized columns after the five fixed ones: first every playlistName
            // column, then every playlistDescription column, both in localeCultures.Values order.
            // With two cultures, names sit at ordinals 5 and 6 and descriptions at 7 and 8.
            foreach (int localeCultureID in DolphinSettings.localeCultures.Values)
            {
                strSQL = strSQL + ", playlistName" + localeCultureID;

                localizedStr += ", playlistDescription" + localeCultureID;
            }

            strSQL = strSQL + localizedStr + " FROM AquariumPlaylists ";

            if (where.Length > 0)
                strSQL = strSQL + " " + where;

            if (orderby.Length > 0)
            {
                strSQL = strSQL + " " + orderby;
            }
            else if (DolphinSettings.AQAlphabetizePlaylists)
            {
                // Alphabetical mode sorts by the current locale's name column and then by index.
                // Otherwise index comes first.
                strSQL = strSQL + " ORDER BY playlistName" + DolphinSettings.GetLocaleColumnID() + ", playlistIndex";
            }
            else
            {
                strSQL = strSQL + " ORDER BY playlistIndex, playlistName" + DolphinSettings.GetLocaleColumnID();
            }

            System.Data.DataTableReader reader;

            reader = sql.OpenRecordset(strSQL, false);

            if (reader != null)
            {
                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        String strName = (reader.IsDBNull(1) ? "" : reader.GetString(1));
                        // An empty base name falls back to the first non-empty localized name,
                        // taken in culture order. If all are empty the name stays "".
                        if (strName.Length == 0)
                        {
                            for (int index = 0; index < DolphinSettings.localeCultures.Count; ++index)
                            {
                                strName = (reader.IsDBNull(index + 5) ? "" : reader.GetString(index + 5));
                                if (strName.Length > 0)
                                    break;
                            }
                        }

                        String strDesc = (reader.IsDBNull(2) ? "" : reader.GetString(2));
                        if (strDesc.Length == 0)
                        {
                            for (int index = 0; index < DolphinSettings.localeCultures.Count; ++index)
                            {
                                // Description columns start after all N name columns, hence the
                                // offset 5 + N.
                                strDesc = (reader.IsDBNull(index + 5 + DolphinSettings.localeCultures.Count) ? "" : reader.GetString(index + 5 + DolphinSettings.localeCultures.Count));
                                if (strDesc.Length > 0)
                                    break;
                            }
                        }

                        // A NULL index becomes -1. playlistDefault is read as a byte, and any
                        // non-zero value means default.
                        int intIndex = (reader.IsDBNull(3) ? -1 : reader.GetInt32(3));

                        bool isDefault = (reader.IsDBNull(4) ? false : (reader.GetByte(4) == 0 ? false : true));

                        dbAquariumPlaylist newPlaylist = new dbAquariumPlaylist(reader.GetGuid(0).ToString(), strName, strDesc, intIndex, isDefault, false);
                        _rows.Add(newPlaylist);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false for an empty name, for a name already in the current locale's column, or
        /// when the lookup reader is null. Other locales' columns are not checked.
        /// </summary>
        public bool Insert(dbAquariumPlaylist newRow)
        {
            if (newRow.Name == "")
                return false;

            String strSQL = "SELECT * FROM AquariumPlaylists WHERE playlistName" + DolphinSettings.GetLocaleColumnID() + " = " + sql.sqlString(newRow.Name);

            System.Data.DataTableReader reader;

            reader = sql.OpenRecordset(strSQL, false);

            if (reader == null || reader.HasRows == true)
                return false;

            string newID;

            newID = Guid.NewGuid().ToString();

            // Only the current locale's name and description columns are written. The N prefix
            // makes them Unicode literals, and the base playlistName column is left NULL.
            strSQL = "INSERT INTO AquariumPlaylists (playlistID, playlistName" + DolphinSettings.GetLocaleColumnID() +
                                                  ", playlistDescription" + DolphinSettings.GetLocaleColumnID() +
                                                  ", playlistIndex, playlistDefault) ";
            strSQL = strSQL + "VALUES (" + sql.sqlGUID(newID);
            strSQL = strSQL + ", N" + sql.sqlString(newRow.Name);
            strSQL = strSQL + ", N" + sql.sqlString(newRow.Description);
            strSQL = strSQL + ", " + newRow.Index.ToString();
            strSQL = strSQL + ", " + (newRow.IsDefault ? "1" : "0");
            strSQL = strSQL + ")";

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                newRow.ID = newID; 
                _rows.Add(newRow);
                return true;
            }

            return false;
        }

        public bool Update(int index, dbAquariumPlaylist newRow)
        {
            if (index >= _rows.Count)
                return false;

            if (newRow.Name == "")
                return false;

            //check for locale culture
            String strSQLName = "SELECT * FROM AquariumPlaylists WHERE playlistName" + DolphinSettings.GetLocaleColumnID() + " = " + sql.sqlString(newRow.Name);

            // The duplicate check runs only when the name changes, and the comparison is
            // case-sensitive, so saving a row under its own name still passes.
            if (newRow.Name != _rows[index].Name)
            {
                System.Data.DataTableReader readerName;

                readerName = sql.OpenRecordset(strSQLName, false);
                if (readerName == null || readerName.HasRows == true)
                    return false;
            }

            string nameLocale = "";

            String strSQLBilingual = "SELECT playlistName" + DolphinSettings.GetLocaleColumnID() +
                                     " FROM AquariumPlaylists WHERE playlistID = " + sql.sqlGUID(_rows[index].ID);

            //check name bilingual
            System.Data.DataTableReader readerBilingual;

            readerBilingual = sql.OpenRecordset(strSQLBilingual, false);

            if (readerBilingual != null)
            {
                if (readerBilingual.HasRows == true)
                {
                    while (readerBilingual.Read())
                    {
                        nameLocale = (readerBilingual.IsDBNull(0) ? "" : readerBilingual.GetString(0));
                    }
                }
            }

            // If this row has no name in the current locale yet, the base name and every localized
            // name and description are first set to NULL. The row then ends up named only in the
            // current locale. The result of that call is not checked.
            if (nameLocale == "")
                EmptyLocaleNames(_rows[index].ID);

            string strSQL = "UPDATE AquariumPlaylists SET playlistName" + DolphinSettings.GetLocaleColumnID() +
                            " = N" + sql.sqlString(newRow.Name);
            strSQL = strSQL + ", playlistDescription" + DolphinSettings.GetLocaleColumnID() + " = N" + sql.sqlString(newRow.Description);
            strSQL = strSQL + ", playlistIndex = " + newRow.Index.ToString();
            strSQL = strSQL + ", playlistDefault = " + (newRow.IsDefault ? "1" : "0");
            strSQL = strSQL + " WHERE playlistID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows[index].Name = newRow.Name;
                _rows[index].Description = newRow.Description;
                _rows[index].Index = newRow.Index;
                _rows[index].IsDefault = newRow.IsDefault;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets to NULL the base name and description and each culture's name and description for
        /// one playlist. Returns true only if the database reports an updated row.
        /// </summary>
        private bool EmptyLocaleNames(string id)
        {
            string strSQL = "UPDATE AquariumPlaylists SET playlistName = NULL" +
                            ", playlistDescription = NULL";

            foreach (int localeCultureID in DolphinSettings.localeCultures.Values)
            {
                strSQL = strSQL + ", playlistName" + localeCultureID + " = NULL";

                strSQL = strSQL + ", playlistDescription" + localeCultureID + " = NULL";
            }

            strSQL = strSQL + " WHERE playlistID = " + sql.sqlGUID(id);
                        
            if (sql.ExecuteCommand(strSQL) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Deletes only the AquariumPlaylists row by its cached ID and leaves its
        /// AquariumPlaylistItems rows in place.
        /// </summary>
        public bool Delete(int index)
        {
            if (index >= _rows.Count)
                return false;

            string strSQL = "DELETE FROM AquariumPlaylists WHERE playlistID = " + sql.sqlGUID(_rows[index].ID);

            if (sql.ExecuteCommand(strSQL) > 0)
            {
                _rows.RemoveAt(index);
                return true;
            }

            return false;
        }

        public bool Delete(string id)
        {
            //remove table entries
            string strSQLdelItems = "DELETE FROM AquariumPlaylistItems WHERE playlistID = " + sql.sqlGUID(id);
            // The items are deleted first, and the result is ignored, so they are gone even if the
            // playlist delete below affects no row.
            sql.ExecuteCommand(strSQLdelItems);

            string strSQL = "DELETE FROM AquariumPlaylists WHERE playlistID = " + sql.sqlGUID(id);
           
            // Returns true only when the playlist row itself was deleted. Rows is not changed.
            if (sql.ExecuteCommand(strSQL) > 0)
                return true;

            return false;
        }

        public List<dbAquariumPlaylist> Rows
        {
            get { return _rows; }
        }
      }
}
