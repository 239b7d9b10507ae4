/*
 * Represents one presentation row, turns its stored file names into full paths, and reads and
 * writes its diagnosis and treatment links in the database. Stored movie, thumbnail and image
 * names without a backslash get the working folder captured at construction as a prefix, plus a
 * default extension. Reading the resolved paths also checks that the file exists and, for
 * non-external presentations, sets DolphinSettings.NeedMoreMediaDownloads when it is missing. The
 * load methods query an AquariumPresentationList and copy its single match in through Copy; the
 * save and remove methods go through that list or through raw SQL via sql. The static PatientID is
 * shared by all instances and feeds the generated file names of image-type entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Imaging.SQL
{
    [Serializable]
    public class DBPresentation : SQLRow
    {
        /// <summary>
        /// Static, so one value is shared by every instance; DIFileName reads it to build file
        /// names, so it must be set before those paths are read.
        /// </summary>
        static public string PatientID = "";
        static public Guid PatientGUID = Guid.Empty;

        private string _id;
        private string _description;
        private string _keywords;
        /// <summary>
        /// Stored as given; the MovieFile getter resolves it to a full path, and a blank value
        /// makes MediaFile and the visibility properties treat the entry as a still image.
        /// </summary>
        private string _movieFile;
        private string _thumbFile;
        private string _imageFile;
        private int _index;
        /// <summary>
        /// When true, missing media files are not reported, and the Diagnoses and Treatments
        /// setters save their lists; both remove methods also require it.
        /// </summary>
        private bool _external;
        private bool _manufacturer;
        private string _weblink;
        private bool _hidden;
        private string _timepoint;
        private string _dolimagetype;
        private string _dolimagetypenum;
        /// <summary>
        /// When true, ThumbFile and ImageFile ignore the stored names and return DIFileName
        /// instead.
        /// </summary>
        private bool _isDolImage;
        private bool _hasSound;
        private bool _hasCaption;
        private double _duration;
        private bool _isEdited;
        private Int64 _editStart;
        private Int64 _editEnd;
        private bool _isFavorite;
        private string _langid;

        /// <summary>
        /// Replaced on each read of Diagnoses or Treatments by a fresh database load, so these
        /// lists are not a stable cache.
        /// </summary>
        private List<Diagnosis> _diags;
        private List<Treatment> _treats;

        /// <summary>
        /// Prefix for relative media names, taken from DolphinSettings.AQWorkingFolder by the
        /// constructors or from the source in Copy; it is concatenated with no separator inserted.
        /// </summary>
        private string workingFolder = "";

        #region Properties

        public string ID/*Guid*/
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }


        public DateTime DateAdded
        {
            get;
            set;
        }

        /// <summary>
        /// Picks the resolved movie path when a movie name is stored and otherwise the resolved
        /// image path, so reading it runs the missing-file check of whichever getter it picks; the
        /// stored movie name must not be null because it is trimmed.
        /// </summary>
        public string MediaFile
        {
            get
            {
                if (_movieFile.Trim() != "")
                    return MovieFile;
                else
                    return ImageFile;
            }
        }
        /// <summary>
        /// Works on the stored name, not the resolved path: it lowercases the name and strips every
        /// '.daq' (movie) or '.daj' (image) occurrence, so 'Clip1.DAQ' gives 'clip1'.
        /// </summary>
        public string MediaFileName
        {
            get
            {
                if (_movieFile.Trim() != "")
                    return _movieFile.ToLower().Replace(".daq", "");
                else
                    return _imageFile.ToLower().Replace(".daj", "");
            }
        }

        /// <summary>
        /// Returns the stored movie name without resolving or checking the file; the setter stores
        /// the value through MovieFile.
        /// </summary>
        public string MovieFileRaw
        {
            get { return _movieFile; }
            set { MovieFile = value; }
        }

        public string MovieFile
        {
            get
            {
                // Only an exactly empty name returns early, with no file check or download flag; a
                // name of only spaces goes to the else branch below and is checked and returned
                // untrimmed.
                if (_movieFile == "")
                {
                    return "";
                }

                // A non-blank name without a backslash counts as relative: 'clip1' becomes
                // workingFolder + 'clip1.daq' and 'clip1.mp4' becomes workingFolder + 'clip1.mp4';
                // a name containing a backslash is used unchanged.
                string mov;
                //check if path
                if ((_movieFile.Contains("\\") == false) && (_movieFile.Trim() != ""))
                {
                    if (_movieFile.Contains(".") == false)
                    {
                        mov = workingFolder + _movieFile + ".daq";
                    }
                    else
                    {
                        mov = workingFolder + _movieFile;
                    }
                }
                else
                {
                    mov = _movieFile;
                }


                // Audio for the IntroToOrtho presentation
                if(mov.Contains("IntroToOrtho_Watermarked"))
                {
                    // For one named presentation the movie has a companion audio file: the path is
                    // lowercased and every 'daq' in it, not only the extension, becomes 'wma'
                    // before the existence check.
                    string movA = mov.ToLower();
                    movA = movA.Replace("daq", "wma");

                    if (File.Exists(movA) == false && !_external)
                    {
                        DolphinSettings.NeedMoreMediaDownloads = true;
                        Console.WriteLine(">> Audio file missing: " + movA);
                    }
                }

                // Reading this getter has side effects: a missing file sets the shared download
                // flag and writes to the console, unless the presentation is external.
                if (File.Exists(mov) == false && !_external)
                {
                    DolphinSettings.NeedMoreMediaDownloads = true;
                    Console.WriteLine(">> Movie file missing: " + mov);
                }
                    

                return mov;
            }
            set { _movieFile = value; }
        }


        /// <summary>
        /// Builds DolphinSettings.WorkingFolder + '\' + PatientID + two-digit timepoint + '.I' +
        /// two-digit image type number; for example PatientID '123', Timepoint '3' and
        /// DolImageTypeNum '5' give WorkingFolder\12303.I05.
        /// </summary>
        private string DIFileName()
        {
            string DIFilename;
            DIFilename = DolphinSettings.WorkingFolder + "\\" + PatientID;
            // Timepoint must parse as an integer or Convert.ToInt32 throws; -1 selects the
            // patient's timepoint count minus one, so a count of 4 gives '03'.
            if (Convert.ToInt32(Timepoint) == -1)
            {
                string s = (dbPatient.GetTimepointCount(PatientID) - 1).ToString();
                // Only single-character values get a leading zero; longer ones are appended
                // unchanged, so 12 stays '12'.
                if (s.Length == 1)
                {
                    DIFilename = DIFilename + "0" + s;
                }
                else
                {   DIFilename = DIFilename + s; }
            }
            else if (Timepoint.Length == 1)
            {
                DIFilename = DIFilename + "0" + Timepoint;
            }
            else
            {
                DIFilename = DIFilename + Timepoint;
            }
            DIFilename = DIFilename + ".I";
            if (DolImageTypeNum.Length == 1)
            {
                DIFilename = DIFilename + "0" + DolImageTypeNum;
            }
            else
            {
                DIFilename = DIFilename + DolImageTypeNum;
            }
            // When no such file exists, a pack URI to a bundled logo image is returned instead, so
            // callers still get an image source for a missing file.
            if (File.Exists(DIFilename))
                return DIFilename;
            else
                return "pack://application:,,,/AquariumBrowser;component/Images/dol_logo.bmp";
        }
        
        /// <summary>
        /// Gives a bare file name: the stored thumbnail name lowercased, with '.jpg' appended if it
        /// contains none, or else MediaFileName plus '.jpg'; an empty thumbnail with movie
        /// 'Clip1.daq' gives 'clip1.jpg'.
        /// </summary>
        public string ThumbFileName
        {
            get
            {
                if (_thumbFile.Trim() != "")
                {
                    string tb = _thumbFile.ToLower();

                    if (tb.Contains(".jpg") == false)
                    {
                        tb += ".jpg";
                    }
                    return tb;
                }
                else
                {
                    return MediaFileName + ".jpg";
                }
            }
        }
        /// <summary>
        /// Raw stored thumbnail name, returned without resolution; its setter stores through
        /// ThumbFile.
        /// </summary>
        public string ThumbFileRaw
        {
            get { return _thumbFile; }
            set { ThumbFile = value; }
        }
     
        public string ThumbFile
        {
            get
            {
                // Image-type entries ignore the stored thumbnail and use the generated file name,
                // which also skips the missing-file check below.
                if (_isDolImage)
                    return DIFileName();
                
                string tb;
                if (_thumbFile.Trim() != "")
                {
                    if (_thumbFile.Contains("\\") == false)
                    {
                        if (_thumbFile.Contains(".") == false)
                        {
                            tb = workingFolder + _thumbFile + ".jpg";
                        }
                        else
                        {
                            tb = workingFolder + _thumbFile;
                        }
                    }
                    else
                    {
                        tb = _thumbFile.Trim();
                    }
                }
                else
                {
                    // With no thumbnail stored, the resolved image path is reused with '.daj'
                    // replaced by '.jpg'; reading ImageFile here runs its own missing-file check
                    // as well.
                    string imgfile = ImageFile;
                    imgfile = imgfile.Replace(".daj", ".jpg");
                    tb = imgfile;
                }

                if (File.Exists(tb) == false && !_external)
                {
                    DolphinSettings.NeedMoreMediaDownloads = true;
                    Console.WriteLine(">> Thumbnail file missing: " + tb);
                }

                return tb;
            }
            set { _thumbFile = value; }
        }

        /// <summary>
        /// Raw stored image name; the setter stores through ImageFile.
        /// </summary>
        public string ImageFileRaw
        {
            get { return _imageFile; }
            set { ImageFile = value; }
        }

        public string ImageFile
        {
            get
            {
                if (_isDolImage)
                    return DIFileName(); 
                
                if (_imageFile == "")
                {
                    return "";
                }

                string iFile;
                // Same resolution rule as MovieFile with '.daj' as the default extension, except
                // that names with a dot or a backslash are trimmed first; 'img1' becomes
                // workingFolder + 'img1.daj'.
                if ((_imageFile.Contains("\\") == false) && (_imageFile.Trim() != ""))
                {
                    if (_imageFile.Contains(".") == false)
                    {
                        iFile = workingFolder + _imageFile + ".daj";
                    }
                    else
                    {
                        iFile = workingFolder + _imageFile.Trim();
                    }
                }
                else
                {
                    iFile = _imageFile.Trim();
                }

                if (File.Exists(iFile) == false && !_external)
                {
                    DolphinSettings.NeedMoreMediaDownloads = true;
                    Console.WriteLine(">> Still Image file missing: " + iFile);
                }

                return iFile;

            }
            set { _imageFile = value; }
        }


        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }


        public bool IsExternal
        {
            get { return _external; }
            set { _external = value; }
        }

        public bool IsManufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string WebLink
        {
            get { return _weblink; }
            set { _weblink = value; }
        }

        public bool IsHidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }

        /// <summary>
        /// Kept as text; DIFileName parses it as an integer, where -1 means the patient's latest
        /// timepoint.
        /// </summary>
        public string Timepoint
        {
            get { return _timepoint; }
            set { _timepoint = value; }
        }

        public string DolImageType
        {
            get { return _dolimagetype; }
            set { _dolimagetype = value; }
        }

        /// <summary>
        /// Image type number, zero-padded to two digits in the generated file name.
        /// </summary>
        public string DolImageTypeNum
        {
            get { return _dolimagetypenum; }
            set { _dolimagetypenum = value; }
        }

        public bool IsDolphinImage
        {
            get { return _isDolImage; }
            set { _isDolImage = value; }
        }

        public bool HasSound
        {
            get { return _hasSound; }
            set { _hasSound = value; }
        }

        public bool HasCaption
        {
            get { return _hasCaption; }
            set { _hasCaption = value; }
        }

        public double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public bool IsEdited
        {
            get { return _isEdited; }
            set { _isEdited = value; }
        }

        public Int64 EditStart
        {
            get { return _editStart; }
            set { _editStart = value; }
        }

        public Int64 EditEnd
        {
            get { return _editEnd; }
            set { _editEnd = value; }
        }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set { _isFavorite = value; }
        }

        public string LangID
        {
            get { return _langid; }
            set { _langid = value; }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so a bound element keeps its layout space when not shown.
        /// </summary>
        public Visibility VisibleSound
        {
            get
            {
                if (_hasSound)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility VisibleCaption
        {
            get
            {
                if (_hasCaption)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// VisibleIsMovie and VisibleIsStillImage test the same trimmed movie name, so exactly one
        /// of them is Visible.
        /// </summary>
        public Visibility VisibleIsMovie
        {
            get
            {
                if (_movieFile.Trim() != "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility VisibleIsStillImage
        {
            get
            {
                if (_movieFile.Trim() == "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Added get to load up the diagnoses.
        /// </summary>
        public List<Diagnosis> Diagnoses
        {
            // Every read queries the database again by this ID and replaces the held list, so
            // repeated reads in a loop each cost a query.
            get 
            {
                LoadDiagnosis();

                return _diags; 
            }
            // Only external presentations accept a new list; for others the assigned value is
            // discarded and nothing is saved.
            set 
            {
                if (IsExternal)
                {
                    _diags = value;
                    SaveDiagnosis();
                }
            }
        }

        /// <summary>
        /// Added get to load up the treatments.
        /// </summary>
        public List<Treatment> Treatments
        {
            get 
            {
                LoadTreatments();

                return _treats;
            }
            // Same rule as Diagnoses: ignored unless external, otherwise stored and written
            // through SaveTreatments.
            set 
            {
                if (IsExternal)
                {
                    _treats = value;
                    SaveTreatments();
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets every string field to empty so the trimming getters do not meet null; DateAdded
        /// keeps DateTime's default, and the working folder is read from settings here, so later
        /// changes to that setting do not affect this object.
        /// </summary>
        public DBPresentation()
        {
            ID = "";
            Name = "";
            Keywords = "";
            MovieFile = "";
            ThumbFile = "";
            ImageFile = "";
            Index = 0;
            IsExternal = false;
            IsManufacturer = false;
            WebLink = "";
            IsHidden = false;
            Timepoint = "";
            DolImageType = "";
            IsDolphinImage = false;
            DolImageTypeNum = "";
            HasSound = false;
            HasCaption = false;
            Duration = 0;
            IsEdited = false;
            EditStart = 0;
            EditEnd = 0;
            IsFavorite = false;
            LangID = "";

            workingFolder = DolphinSettings.AQWorkingFolder;

            // Empty lists until the first read of Diagnoses or Treatments replaces them with
            // loaded ones.
            _diags = new List<Diagnosis>();
            _treats = new List<Treatment>();
        }

        /// <summary>
        /// Runs Copy directly, so the source's working folder is kept rather than read again from
        /// settings.
        /// </summary>
        public DBPresentation(DBPresentation prescopy)
        {
            this.Copy(prescopy);
        }

        /// <summary>
        /// Assigns the arguments through the property setters; the parameter order differs from the
        /// property order, with isdolimage before dolimagetypenum and dateadded and hascaption at
        /// the end.
        /// </summary>
        public DBPresentation(string id, string description, string keywords, string moviefile, string thumbfile, string imagefile,
                                int index, bool external, bool manufacturer, string weblink, bool hidden, string timepoint,
                                string dolimagetype, bool isdolimage, string dolimagetypenum, bool hassound, double duration,
                                bool isedited, Int64 editstart, Int64 editend, bool isfavorite, string langid, DateTime dateadded,
                                bool hascaption)
        {
            ID = id;
            Name = description;
            Keywords = keywords;
            MovieFile = moviefile;
            ThumbFile = thumbfile;
            ImageFile = imagefile;
            Index = index;
            IsExternal = external;
            IsManufacturer = manufacturer;
            WebLink = weblink;
            IsHidden = hidden;
            Timepoint = timepoint;
            DolImageType = dolimagetype;
            IsDolphinImage = isdolimage;
            DolImageTypeNum = dolimagetypenum;
            HasSound = hassound;
            HasCaption = hascaption;
            Duration = duration;
            IsEdited = isedited;
            EditStart = editstart;
            EditEnd = editend;
            IsFavorite = isfavorite;
            LangID = langid;
            DateAdded = dateadded;

            workingFolder = DolphinSettings.AQWorkingFolder;

            _diags = new List<Diagnosis>();
            _treats = new List<Treatment>();
        }

        /// <summary>
        /// Copies through the resolving getters, so stored paths become full paths. Reading
        /// Diagnoses and Treatments queries the database by prescopy's ID.
        /// </summary>
        public void Copy(DBPresentation prescopy)
        {
            ID = prescopy.ID;
            Name = prescopy.Name;
            Keywords = prescopy.Keywords;
            // Reading these three resolved getters on prescopy runs their missing-file checks, so
            // copying can set the download flag; for an image-type source, ThumbFile and ImageFile
            // yield the generated file name, which becomes this copy's stored name.
            MovieFile = prescopy.MovieFile;
            ThumbFile = prescopy.ThumbFile;
            ImageFile = prescopy.ImageFile;
            Index = prescopy.Index;
            IsExternal = prescopy.IsExternal;
            IsManufacturer = prescopy.IsManufacturer;
            WebLink = prescopy.WebLink;
            IsHidden = prescopy.IsHidden;
            Timepoint = prescopy.Timepoint;
            DolImageType = prescopy.DolImageType;
            IsDolphinImage = prescopy.IsDolphinImage;
            DolImageTypeNum = prescopy.DolImageTypeNum;
            HasSound = prescopy.HasSound;
            HasCaption = prescopy.HasCaption;
            Duration = prescopy.Duration;
            IsEdited = prescopy.IsEdited;
            EditStart = prescopy.EditStart;
            EditEnd = prescopy.EditEnd;
            IsFavorite = prescopy.IsFavorite;
            LangID = prescopy.LangID;
            DateAdded = prescopy.DateAdded;

            workingFolder = prescopy.workingFolder;

            // The list objects are shared with prescopy until either side reads the property again
            // and gets a newly loaded list.
            _diags = prescopy.Diagnoses;
            _treats = prescopy.Treatments;
        }

        /// <summary>
        /// Looks up by ID and copies only when exactly one row matches; zero or several matches
        /// return false and leave this object unchanged.
        /// </summary>
        public bool Load(Guid presid)
        {
            AquariumPresentationList tempPres = new AquariumPresentationList();
            tempPres.PresentationID = presid.ToString();

            if (tempPres.Load() && tempPres.Presentations.Count == 1)
            {
                //Copy the internal
                Copy(tempPres.Presentations[0].InternalPresentation);

                return true;
            }

            return false;
        }

        public bool LoadByFilename(string filename)
        {
            AquariumPresentationList tempPres = new AquariumPresentationList();
            if (tempPres.LoadByFilename(filename) && tempPres.Presentations.Count == 1)
            {
                //Copy the internal
                Copy(tempPres.Presentations[0].InternalPresentation);

                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty Name returns false without querying; otherwise the same single-match rule as
        /// Load applies, keyed on Name.
        /// </summary>
        public bool LoadByInternalName()
        {
            if(Name == "")
                return false;

            AquariumPresentationList tempPres = new AquariumPresentationList();
            if (tempPres.LoadByInternalName(Name) && tempPres.Presentations.Count == 1)
            {
                //Copy the internal
                Copy(tempPres.Presentations[0].InternalPresentation);

                return true;
            }

            return false;
        }

        private void LoadDiagnosis()
        {
            // A new list, so a list that a caller or a copy still holds is not emptied; it is
            // replaced by the newly loaded list.
            _diags = new List<Diagnosis>();

            AquariumDiagnosisList tempDiag = new AquariumDiagnosisList();
            tempDiag.PresentationID = _id;
            tempDiag.Load();

            _diags = tempDiag.Diagnoses;
        }

        private void LoadTreatments()
        {
            _treats = new List<Treatment>();

            AquariumTreatmentList tempTreat = new AquariumTreatmentList();
            tempTreat.PresentationID = _id;
            tempTreat.Load();

            _treats = tempTreat.Treatments;
        }

        /// <summary>
        /// Rewrites the link table for this ID: all existing rows are deleted, then one row per
        /// list item is inserted with a server-generated NEWID key, so an empty list just clears
        /// the links and duplicate items produce duplicate rows.
        /// </summary>
        private void SaveDiagnosis()
        {
            //First clear previous
            string query = "DELETE FROM AquariumDiagPresentation WHERE presID = " + sql.sqlGUID(_id);
            sql.ExecuteCommand(query);

            //Then fill new
            for (int i = 0; i < _diags.Count; i++)
            {
                query = "INSERT INTO AquariumDiagPresentation (dpresID, diagID, presID) VALUES (NEWID(), " +
                        sql.sqlGUID(_diags[i].ID) + ", " + 
                        sql.sqlGUID(_id) + ")";

                sql.ExecuteCommand(query);
            }
        }

        /// <summary>
        /// Same delete-then-insert rewrite as SaveDiagnosis, for treatment links.
        /// </summary>
        private void SaveTreatments()
        {
            //First clear previous
            string query = "DELETE FROM AquariumTreatPresentation WHERE presID = " + sql.sqlGUID(_id);
            sql.ExecuteCommand(query);

            //Then fill new
            for (int i = 0; i < _treats.Count; i++)
            {
                query = "INSERT INTO AquariumTreatPresentation (tpresID, treatID, presID) VALUES (NEWID(), " +
                        sql.sqlGUID(_treats[i].ID) + ", " +
                        sql.sqlGUID(_id) + ")";

                sql.ExecuteCommand(query);
            }
        }

        /// <summary>
        /// Updates only when the ID loads exactly one row; Update receives index 0 and this object,
        /// and its result is returned.
        /// </summary>
        public bool SaveToDB()
        {
            AquariumPresentationList acl = new AquariumPresentationList();
            acl.PresentationID = _id;
            if (acl.Load() && acl.Presentations.Count == 1)
            {
                if (acl.Update(0, this))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes this presentation's Name and Keywords into every playlist item that references
        /// its ID, issuing an Update only for rows where either value differs; it returns true
        /// whenever it runs to the end.
        /// </summary>
        public bool SaveInAllPlayLists()
        {
            dbAquariumPlaylistItems playlistItems = new dbAquariumPlaylistItems("WHERE API.presID = " + sql.sqlGUID( _id.ToString()), "");
            for (int i = 0; i < playlistItems.Rows.Count; ++i)
            {
                dbAquariumPlaylistItem item = playlistItems.Rows[i];
                bool bNeedsUpdate = false;
                // CompareTo is a culture-aware comparison, so a difference only in letter case
                // counts as a change.
                if (item.Description.CompareTo(_description) != 0)
                {
                    item.Description = _description;
                    bNeedsUpdate = true;
                }
                if (item.Keywords.CompareTo(_keywords) != 0)
                {
                    item.Keywords = _keywords;
                    bNeedsUpdate = true;
                }

                if (bNeedsUpdate)
                    playlistItems.Update(i, item);
            }

            return true;
        }

        /// <summary>
        /// Inserts this object as a new row and returns the insert's result; no check for an
        /// existing ID is made here.
        /// </summary>
        public bool AddToDB()
        {
            AquariumPresentationList acl = new AquariumPresentationList();
            if (acl.Insert(this))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Removes only external presentations with a stored ID, and refuses while any playlist
        /// item still references the ID or when the check query returns a null reader.
        /// </summary>
        public bool RemoveFromDB()
        {
            if (IsExternal && _id != "")
            {
                //test if used
                string query = "SELECT * FROM AquariumPlaylistItems WHERE presID = " + sql.sqlGUID(_id);
                System.Data.DataTableReader reader = sql.OpenRecordset(query, false);
                if ((reader == null) || (reader.HasRows))
                    return false;

                //delete
                AquariumPresentationList acl = new AquariumPresentationList();
                acl.PresentationID = _id;
                if (acl.Load() && acl.Presentations.Count == 1)
                {
                    if (acl.Delete(0))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike RemoveFromDB, it removes the referencing playlist items first and then the
        /// presentation; when bAsk is true, the user must confirm if one or more playlists use it.
        /// </summary>
        public bool RemoveFromAQ(bool bAsk)
        {
            if (IsExternal && _id != "")
            {
                //test if used
                string query = "SELECT COUNT(*) FROM AquariumPlaylistItems WHERE presID = " + sql.sqlGUID(_id);
                System.Data.DataTableReader reader = sql.OpenRecordset(query, false);

                string message = "";
                // The count is read only when asking; with bAsk false the deletion goes ahead
                // without reading it.
                if (bAsk)
                {
                    if ((reader == null) || (!reader.Read()))
                        return false;

                    // The count picks the wording: 3 gives 'There are 3 playlists ...', 1 gives
                    // the singular message, and 0 deletes with no prompt.
                    if (reader.GetInt32(0) > 1)
                    {
                        message = "There are " + reader.GetInt32(0).ToString() + " playlists using this item.  Are you sure you want to delete it?";
                        System.Windows.MessageBoxResult ret = System.Windows.MessageBox.Show(message, "Confirm Delete", System.Windows.MessageBoxButton.YesNo);

                        if (ret == System.Windows.MessageBoxResult.No)
                            return false;
                    }
                    else if (reader.GetInt32(0) == 1)
                    {
                        message = "There is 1 playlist using this item.  Are you sure you want to delete it?";
                        System.Windows.MessageBoxResult ret = System.Windows.MessageBox.Show(message, "Confirm Delete", System.Windows.MessageBoxButton.YesNo);

                        if (ret == System.Windows.MessageBoxResult.No)
                            return false;
                    }
                }

                // The playlist rows are deleted before the presentation lookup, so a false return
                // below can come after they are already gone.
                query = "DELETE FROM AquariumPlaylistItems WHERE presID = " + sql.sqlGUID(_id);
                sql.ExecuteCommand(query);


                AquariumPresentationList acl = new AquariumPresentationList();
                acl.PresentationID = _id;
                if (acl.Load() && acl.Presentations.Count == 1)
                {
                    if (acl.Delete(0))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs a stored ID that loads exactly one row, then passes the ID to the list's
        /// DeleteCloseCaptions and returns its result.
        /// </summary>
        public bool DeleteCloseCaptions()
        {
            if (_id != "")
            {
                AquariumPresentationList acl = new AquariumPresentationList();
                acl.PresentationID = _id;
                if (acl.Load() && acl.Presentations.Count == 1)
                {
                    if (acl.DeleteCloseCaptions(_id))
                        return true;
                }
            }

            return false;
        }



        //Log functions
        public bool LogMoviePlayed(string patid, string empid)
        {
            // Each call creates its own DatabaseLog and records against this presentation's ID,
            // returning the logger's result.
            DatabaseLog logger = new DatabaseLog();
            return logger.LogAQMoviePlayed(ID, patid, empid);
        }

        public bool LogMovieFinished(string patid, string empid, int percent)
        {
            // Percent is passed to the logger as given, with no range check here.
            DatabaseLog logger = new DatabaseLog();
            return logger.LogAQMovieFinished(ID, patid, empid, percent);
        }
    }
}
