/*
 * Wraps up to three database objects, a presentation, a playlist item and a play-log entry, behind
 * one set of properties, so the same UI bindings can show plain presentations, playlist entries
 * and play-history rows. Most properties forward to the presentation and fall back to "", false,
 * 0, -1, DateTime.MinValue or null when it is missing. Labels, edit points, language, the edited
 * flag and the bind id read the playlist item first. The Log properties read only the log entry.
 * Load, save and delete methods forward to the wrapped objects and return false when the object
 * they need is absent.
 */
using System;
using System.Windows;

namespace Imaging.SQL
{
    // new presentation class: "arms" the old one so it also handles log entries -- 
    // UI uniformity is a big deal here
    // also handles playlistitem differences

    [Serializable]
    public class Presentation : IEquatable<Presentation>
    {
        // converted to DB objects
        private DBPresentation _presentation;
        /// <summary>
        /// Filled only through InternalLogEntry or the copy constructor in this class. When it is
        /// not null, Label becomes a play-history line instead of a plain name.
        /// </summary>
        private DBLogEntry _logEntry;
        /// <summary>
        /// When set, its description, id, edited flag, edit points and language take precedence
        /// over the presentation's values.
        /// </summary>
        private dbAquariumPlaylistItem _playlistItem;

        // has to have a patid!!!
        public static string PatientID
        {
            // Static and forwarded to DBPresentation, so every Presentation shares one patient id,
            // and setting it through any instance changes it for all of them.
            get { return DBPresentation.PatientID; }
            set { DBPresentation.PatientID = value; }
        }

        public static Guid PatientGUID
        {
            // Shared across all instances in the same way as PatientID.
            get { return DBPresentation.PatientGUID; }
            set { DBPresentation.PatientGUID = value; }
        }

        // and now the object itself
        public DBPresentation InternalPresentation
        {
            // Can be set to null. After that, the forwarding properties return their fallbacks and
            // the DB methods return false, except Load and LoadByPlaylistItem, which create a
            // fresh presentation.
            get { return (_presentation); }
            set { _presentation = value; }
        }

        /// <summary>
        /// Assigning an item here switches ShortLabel, BindID, Label, IsEdited, EditStart, EditEnd
        /// and LangID over to reading it first.
        /// </summary>
        public dbAquariumPlaylistItem InternalPlaylistItem
        {
            get { return (_playlistItem); }
            set { _playlistItem = value; }
        }

        public DBLogEntry InternalLogEntry
        {
            get { return (_logEntry); }
            set { _logEntry = value; }
        }

        /// <summary>
        /// The playlist description wins over the presentation name. With neither object present
        /// the label is "".
        /// </summary>
        public string ShortLabel
        {
            get
            {
                if (_playlistItem != null)
                {
                    return _playlistItem.Description;

                }
                else if (_presentation != null)
                {
                    return _presentation.Name;
                }
                else
                {
                    return "";
                }
            }

            // A playlist description can always be changed. For a non-external presentation the
            // value is dropped silently, with no error or return value, and with neither object
            // nothing happens.
            set
            {
                if (_playlistItem != null)
                {
                    _playlistItem.Description = value;
                }
                else if (_presentation != null)
                {
                    // Cannot modify internal names
                    if (_presentation.IsExternal)
                    {
                        _presentation.Name = value;
                    }
                }
            }
        }
        /// <summary>
        /// Reads and writes only the presentation name and ignores any playlist item. Its setter
        /// has no IsExternal check, unlike ShortLabel's.
        /// </summary>
        public string Name
        {
            get
            {
                if (_presentation != null)
                    return _presentation.Name;
                else
                    return "";
            }

            set
            {
                if (_presentation != null)
                    _presentation.Name = value;
            }
        }

        public Visibility VisibleSound
        {
            get
            {
                // With no presentation HasSound also returns false, so the result in that case is
                // Hidden.
                if (_presentation != null)
                    return _presentation.VisibleSound;
                else if (this.HasSound)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility VisibleCaption
        {
            get
            {
                // With no presentation HasCaption also returns false, so the result in that case
                // is Hidden.
                if (_presentation != null)
                    return _presentation.VisibleCaption;
                else if (this.HasCaption)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility VisibleIsMovie
        {
            get
            {
                // With no presentation MovieFile is "", so this returns Hidden while
                // VisibleIsStillImage returns Visible. A wrapper with nothing loaded therefore
                // shows as a still image.
                if (_presentation != null)
                    return _presentation.VisibleIsMovie;
                else if (this.MovieFile.Trim() != "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility VisibleIsStillImage
        {
            get
            {
                if (_presentation != null)
                    return _presentation.VisibleIsStillImage;
                else if (this.MovieFile.Trim() == "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public string ID
        {
            // Always the presentation's id, even when a playlist item is present. Use BindID or
            // PlaylistItemID for the playlist entry's own id.
            get
            {
                if (_presentation != null)
                    return _presentation.ID;
                else
                    return "";
            }

            set
            {
                if (_presentation != null)
                    _presentation.ID = value;
            }
        }

        /// <summary>
        /// The identity that Equals compares. It is the playlist item id when one is set, so one
        /// presentation placed in two playlist slots gives two distinct values. Otherwise it is the
        /// presentation id, or "" when neither object exists.
        /// </summary>
        public string BindID
        {
            get
            {
                if (_playlistItem != null)
                    return _playlistItem.ID;
                else if (_presentation != null)
                    return _presentation.ID;
                else
                    return "";
            }
        }

        public string Keywords
        {
            get
            {
                if (_presentation != null)
                    return _presentation.Keywords;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.Keywords = value;
            }
        }

        public DateTime DateAdded
        {
            get
            {
                // DateTime.MinValue is returned when no presentation is loaded, so callers can
                // test for it rather than for null.
                if (_presentation != null)
                    return _presentation.DateAdded;
                else
                    return (DateTime.MinValue);
            }
        }

        public string MediaFile
        {
            get
            {
                if (_presentation != null)
                    return _presentation.MediaFile;
                else
                    return "";
            }
        }

        public string MediaFileName
        {
            get
            {
                if (_presentation != null)
                    return _presentation.MediaFileName;
                else
                    return "";
            }
        }

        public string MovieFile
        {
            get
            {
                if (_presentation != null)
                    return _presentation.MovieFile;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.MovieFile = value;
            }
        }

        public string MovieFileRaw
        {
            get
            {
                if (_presentation != null)
                    return _presentation.MovieFileRaw;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.MovieFileRaw = value;
            }
        }

        public string ThumbFileName
        {
            get
            {
                if (_presentation != null)
                    return _presentation.ThumbFileName;
                else
                    return "";
            }
        }

        public string ThumbFileRaw
        {
            get
            {
                if (_presentation != null)
                    return _presentation.ThumbFileRaw;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.ThumbFileRaw = value;
            }
        }

        public string ThumbFile
        {
            get
            {
                if (_presentation != null)
                    return _presentation.ThumbFile;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.ThumbFile = value;
            }
        }

        public string ImageFileRaw
        {
            get
            {
                if (_presentation != null)
                    return _presentation.ImageFileRaw;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.ImageFileRaw = value;
            }
        }

        public string ImageFile
        {
            get
            {
                if (_presentation != null)
                    return _presentation.ImageFile;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.ImageFile = value;
            }
        }

        public int Index
        {
            get
            {
                // A missing presentation gives -1, so code that sorts or compares by Index sees
                // empty wrappers with that value.
                if (_presentation != null)
                    return _presentation.Index;
                else
                    return -1;
            }

            set
            {
                if (_presentation != null)
                    _presentation.Index = value;
            }
        }

        public bool IsExternal
        {
            get
            {
                if (_presentation != null)
                    return _presentation.IsExternal;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.IsExternal = value;
            }
        }

        public bool IsManufacturer
        {
            get
            {
                if (_presentation != null)
                    return _presentation.IsManufacturer;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.IsManufacturer = value;
            }
        }

        public string WebLink
        {
            get
            {
                if (_presentation != null)
                    return _presentation.WebLink;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.WebLink = value;
            }
        }
        

        public bool IsHidden
        {
            get
            {
                if (_presentation != null)
                    return _presentation.IsHidden;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.IsHidden = value;
            }
        }

        public string Timepoint
        {
            get
            {
                if (_presentation != null)
                    return _presentation.Timepoint;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.Timepoint = value;
            }
        }

        // what is the DolImage, as a string
        public string DolImageType
        {
            get
            {
                if (_presentation != null)
                    return _presentation.DolImageType;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.DolImageType = value;
            }
        }

        // what is the numeric equivalent of the DolImage as a string
        public string DolImageTypeNum
        {
            get
            {
                if (_presentation != null)
                    return _presentation.DolImageTypeNum;
                else
                    return "";
            }
            set
            {
                if (_presentation != null)
                    _presentation.DolImageTypeNum = value;
            }
        }

        public bool IsDolphinImage
        {
            get
            {
                if (_presentation != null)
                    return _presentation.IsDolphinImage;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.IsDolphinImage = value;
            }
        }

        public bool HasSound
        {
            get
            {
                if (_presentation != null)
                    return _presentation.HasSound;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.HasSound = value;
            }
        }

        public bool HasCaption
        {
            get
            {
                if (_presentation != null)
                    return _presentation.HasCaption;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.HasCaption = value;
            }
        }

        public double Duration
        {
            get
            {
                if (_presentation != null)
                    return _presentation.Duration;
                else
                    return 0;
            }
            set
            {
                if (_presentation != null)
                    _presentation.Duration = value;
            }
        }

        // is this image a favorite ("Top Ten") -- any presentation can be a favorite
        
        public bool IsFavorite
        {
            get
            {
                if (_presentation != null)
                    return _presentation.IsFavorite;
                else
                    return false;
            }
            set
            {
                if (_presentation != null)
                    _presentation.IsFavorite = value;
            }
        }

        public System.Collections.Generic.List<Diagnosis> Diagnoses
        {
            get
            {
                // Returns null rather than an empty list when no presentation exists, so callers
                // must check before iterating. Treatments follows the same rule.
                if (_presentation != null)
                    return _presentation.Diagnoses;
                else
                    return null;
            }
            set
            {
                if (_presentation != null)
                    _presentation.Diagnoses = value;
            }
        }

        public System.Collections.Generic.List<Treatment> Treatments
        {
            get
            {
                if (_presentation != null)
                    return _presentation.Treatments;
                else
                    return null;
            }
            set
            {
                if (_presentation != null)
                    _presentation.Treatments = value;
            }
        }
        
        public string PlaylistItemID
        {
            // Gives the same value as BindID in every case: with no playlist item it falls back to
            // ID, which is the presentation id or "".
            get 
            {
                if (_playlistItem != null) return _playlistItem.ID;
                return ID;
            }
        }
        
        public string Label
        {
            get
            {
                // With a log entry, a non-default EndTime marks a finished play. Percent 100 gives
                // "Played Completely on <end>", and any other value, such as 40, gives "Played
                // (40%) on <end>". A default EndTime gives "Started to play on <start>".
                if (_logEntry != null)
                {
                    // had log entry, either incomplete or complete
                    string lbl;
                    if (_logEntry.EndTime != default(System.DateTime))
                    {
                        if (_logEntry.Percent == 100)
                        {
                            lbl = "Played Completely on " + _logEntry.EndTime.ToString();
                        }
                        else
                        {
                            lbl = "Played (" + _logEntry.Percent.ToString() + "%) on " + _logEntry.EndTime.ToString();
                        }
                    }
                    else
                    {
                        lbl = "Started to play on " + _logEntry.StartTime.ToString();
                    }

                    // The prefix is joined with ", " to the playlist description or presentation
                    // name, for example "Played (40%) on <end>, <name>". With neither object, only
                    // the prefix is returned.
                    if (_playlistItem != null)
                    {
                        return lbl + ", " + _playlistItem.Description;
                    }
                    else if (_presentation != null)
                    {
                        return lbl + ", " + _presentation.Name;
                    }
                    else
                    {
                        return lbl;
                    }
                }
                else
                {
                    // no log entry
                    if (_playlistItem != null)
                    {
                        return _playlistItem.Description;
                    }
                    else if (_presentation != null)
                    {
                        return _presentation.Name;
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            // Follows the same rules as ShortLabel's setter and never touches the log entry, so
            // the new text shows after the log prefix when a log entry exists.
            set
            {
                if (_playlistItem != null)
                {
                    _playlistItem.Description = value;
                }
                else if (_presentation != null)
                {
                    // Cannot modify internal names
                    if (_presentation.IsExternal)
                    {
                        _presentation.Name = value;
                    }
                }
            }
        }

        public DateTime LogStartTime
        {
            get
            {
                // The Log properties read only the log entry. Without one they return
                // default(DateTime), 0 or "", and they never consult the presentation or playlist
                // item.
                if (_logEntry != null)
                {
                    return _logEntry.StartTime;
                }
                else
                {
                    return (default(DateTime));
                }
            }
        }

        public DateTime LogEndTime
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.EndTime;
                }
                else
                {
                    return (default(DateTime));
                }
            }
        }

        public int LogPercent
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.Percent;
                }
                else
                {
                    return 0;
                }
            }
        }

        public string LogNote
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.Note;
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogPatID
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.PatID;
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogPatOtherID
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.PatOtherID;
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogEmployeeID
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.EmpID;
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogEmployeeName
        {
            get
            {
                if (_logEntry != null)
                {
                    // creates a loooong process to retrieve employee's name - not worth it
                    string emp = _logEntry.EmpFirstName + " " + _logEntry.EmpLastName;
                    // Trim removes the joining space when one name part is empty, so a missing
                    // first name yields just the last name, and two empty parts yield "".
                    return emp.Trim();
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogComputer
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.ComputerName;
                }
                else
                {
                    return "";
                }
            }
        }

        public string LogProgramVersion
        {
            get
            {
                if (_logEntry != null)
                {
                    return _logEntry.ProgramVersion;
                }
                else
                {
                    return "";
                }
            }
        }

        // edit values for the play bean
        public bool IsEdited
        {
            get
            {
                // Reads and writes the playlist item when one is present, so changing a playlist
                // entry's flag leaves the presentation's own flag untouched.
                if (_playlistItem != null)
                {
                    return _playlistItem.IsEdited;
                }
                else if (_presentation != null)
                {
                    return _presentation.IsEdited;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (_playlistItem != null)
                {
                    _playlistItem.IsEdited = value;
                }
                else if (_presentation != null)
                {
                    _presentation.IsEdited = value;
                }
            }
        }

        public long EditStart
        {
            get
            {
                // A playlist EditStart of 0 or more is an override. A negative value falls back to
                // the presentation. For example, playlist -1 with presentation 5000 gives 5000,
                // while playlist 0 gives 0. With neither object the result is 0.
                if (_playlistItem != null)
                {
                    // make sure the edit start is not -1 to know if override present
                    if (_playlistItem.EditStart >= 0)
                        return _playlistItem.EditStart;
                    else
                    {
                        if (_presentation != null)
                            return _presentation.EditStart;
                        else
                            return (0);
                    }
                }
                else if (_presentation != null)
                {
                    return _presentation.EditStart;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Writes only the playlist item when it is present. Assigning a negative value
                // there therefore clears the override, and the getter returns the presentation's
                // value again.
                if (_playlistItem != null)
                {
                    _playlistItem.EditStart = value;
                }
                else if (_presentation != null)
                {
                    _presentation.EditStart = value;
                }
            }
        }

        public long EditEnd
        {
            get
            {
                // Same override rule as EditStart: only a playlist value of 0 or more replaces the
                // presentation's end point.
                if (_playlistItem != null)
                {
                    // make sure the edit end is not -1 to know if override present
                    if (_playlistItem.EditEnd >= 0)
                        return _playlistItem.EditEnd;
                    else
                    {
                        if (_presentation != null)
                            return _presentation.EditEnd;
                        else
                            return (0);
                    }
                }
                else if (_presentation != null)
                {
                    return _presentation.EditEnd;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // As with EditStart, a negative value written to the playlist item hands the end
                // point back to the presentation.
                if (_playlistItem != null)
                {
                    _playlistItem.EditEnd = value;
                }
                else if (_presentation != null)
                {
                    _presentation.EditEnd = value;
                }
            }
        }

        public string LangID
        {
            get
            {
                // Only an exact "" counts as no override. A null LangID on the playlist item is
                // not equal to "", so null is returned as it is.
                if (_playlistItem != null)
                {
                    // make sure the language is not empty to know if override present
                    if (_playlistItem.LangID != "")
                        return _playlistItem.LangID;
                    else
                    {
                        if (_presentation != null)
                            return _presentation.LangID;
                        else
                            return "";
                    }
                }
                else if (_presentation != null)
                {
                    return _presentation.LangID;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // Setting "" on a playlist item removes its override, so the getter reads the
                // presentation's language again.
                if (_playlistItem != null)
                {
                    _playlistItem.LangID = value;
                }
                else if (_presentation != null)
                {
                    _presentation.LangID = value;
                }
            }
        }
        #region Constructors

        //-----------------------------------------------------------------------------
        public Presentation()
        {
            _presentation = new DBPresentation();
            _playlistItem = null;
            _logEntry = null;
        }

        //-----------------------------------------------------------------------------
        public Presentation(Presentation pres)
        {
            if (pres.InternalPresentation != null)
                _presentation = new DBPresentation(pres.InternalPresentation);
            else
                _presentation = null;

            if (pres.InternalPlaylistItem != null)
                _playlistItem = new dbAquariumPlaylistItem(pres.InternalPlaylistItem);
            else
                _playlistItem = null;

            if (pres.InternalLogEntry != null)
                _logEntry = new DBLogEntry(pres.InternalLogEntry);
            else
                _logEntry = null;
        }

        #endregion

        #region DB Functions

        public bool Load(Guid presid)
        {
            // Recreates the presentation object when it is null, so loading also works on a
            // wrapper copied from one without a presentation.
            if (_presentation == null)
                _presentation = new DBPresentation();
            return _presentation.Load(presid);
        }

        public bool LoadByPlaylistItem(Guid playlistitemid)
        {
            // this function assumes that the playlist item will point to a presetnation -- like w/ aq curriculum playlists
            if (_playlistItem == null)
                _playlistItem = new dbAquariumPlaylistItem();
            if (_playlistItem.Load(playlistitemid))
            {
                if (_presentation == null)
                    _presentation = new DBPresentation();
                return _presentation.Load(new Guid(_playlistItem.PresentationID));
            }
            else
            {
                return false;
            }
        }

        public bool Equals(Presentation other)
        {
            // Equality uses BindID only, so log entries and all other fields are ignored. Two
            // wrappers holding neither object both have "" and compare equal.
            if (other == null)
                return false;
            return Equals(BindID, other.BindID);
        }

        public bool LoadByFilename(string filename)
        {
            // Unlike Load, this method and LoadByInternalName need an existing presentation
            // object; they return false instead of creating one.
            if (_presentation != null)
                return _presentation.LoadByFilename(filename);
            else
                return false;
        }

        public bool LoadByInternalName()
        {
            if (_presentation != null)
                return _presentation.LoadByInternalName();
            else
                return false;
        }

        public bool SaveToDB()
        {
            if (_presentation != null)
            {
                // called when updating the playlistitem class
                if (_playlistItem != null)
                {
                    // The && short-circuits, so when the presentation save fails the playlist item
                    // is not saved and false comes back. With no presentation, even a present
                    // playlist item is not saved.
                    return _presentation.SaveToDB() && _playlistItem.SaveToDB();
                }
                else
                {
                    return _presentation.SaveToDB();
                }
            }
            else
                return false;
        }

        // this function will also update all playlists so that they match the actual image df
        public bool SaveGloballyToDB()
        {
            if (_presentation != null)
            {
                // SaveInAllPlayLists runs only after the presentation itself saved successfully. A
                // failure in either step returns false.
                return (_presentation.SaveToDB() && _presentation.SaveInAllPlayLists());
            }
            else
            {
                return false;
            }
        }

        public bool AddToDB()
        {
            // Adding, removing, removing from the aquarium and deleting captions all act on the
            // presentation only. The playlist item and log entry are never touched by these
            // methods.
            if (_presentation != null)
                return _presentation.AddToDB();
            else
                return false;

        }

        public bool RemoveFromDB()
        {
            if (_presentation != null)
                return _presentation.RemoveFromDB();
            else
                return false;
        }

        public bool RemoveFromAQ(bool bAsk)
        {
            if (_presentation != null)
                return _presentation.RemoveFromAQ(bAsk);
            else
                return false;
        }

        public bool DeleteCloseCaptions()
        {
            if (_presentation != null)
                return _presentation.DeleteCloseCaptions();
            else
                return false;
        }

        public bool LogMoviePlayed(string patid, string empid)
        {
            // Logging goes through the presentation, not the log entry field, so InternalLogEntry
            // and the Log properties do not change after these calls.
            if (_presentation != null)
                return _presentation.LogMoviePlayed(patid, empid);
            else
                return false;
        }

        public bool LogMovieFinished(string patid, string empid, int percent)
        {
            // The percent is passed through unchanged. With no presentation nothing is logged and
            // the result is false.
            if (_presentation != null)
                return (_presentation.LogMovieFinished(patid, empid, percent));
            else
                return false;
        }
        #endregion
    }
}
