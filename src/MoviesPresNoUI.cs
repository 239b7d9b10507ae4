/*
 * Holds the same presentation filters as MoviesPres, plus patient, employee and recently-played
 * options, but every setter only stores its value. Nothing is queried until Load is called. Load
 * clears the collection and adds each presentation synchronously on the calling thread, so the
 * results are complete when Load returns and no dispatcher is needed.
 */
using System;
using System.Collections.ObjectModel;

namespace Imaging.SQL
{
    /// <summary>
    /// Same as MoviesPres but loads directly, without the dispatcher.
    /// </summary>
    public class MoviesPresNoUI : ObservableCollection<Presentation>
    {
        #region Properties

        private string _diagFilter;
        public string DiagFilter
        {
            get { return _diagFilter; }
            set
            {
                _diagFilter = value;
            }
        }

        private string _treatFilter;
        public string TreatFilter
        {
            get { return _treatFilter; }
            set
            {
                _treatFilter = value;
            }
        }

        private string _search;
        public string Search
        {
            get { return _search; }
            set
            {
                _search = value;
            }
        }

        private string _playlistID;
        public string PlaylistID
        {
            get { return _playlistID; }
            set
            {
                _playlistID = value;
            }
        }

        private bool _showDeleted;
        public bool ShowDeleted
        {
            get { return _showDeleted; }
            set
            {
                _showDeleted = value;
            }
        }

        private bool _showHidden;
        public bool ShowHidden
        {
            get { return _showHidden; }
            set
            {
                _showHidden = value;
            }
        }

        /// <summary>
        /// PatID starts as '', and DateFrom and DateTo start at DateTime's default, its minimum
        /// value, until set.
        /// </summary>
        private string _patid = "";
        public string PatID
        {
            get { return _patid; }
            set
            {
                _patid = value;
            }
        }

        private DateTime _datefrom = new DateTime();
        public DateTime DateFrom
        {
            get { return _datefrom; }
            set
            {
                _datefrom = value;
            }
        }

        private DateTime _dateto = new DateTime();
        public DateTime DateTo
        {
            get { return _dateto; }
            set
            {
                _dateto = value;
            }
        }

        private bool _showOnlyCompleted;
        public bool ShowOnlyCompleted
        {
            get { return _showOnlyCompleted; }
            set
            {
                _showOnlyCompleted = value;
            }
        }

        /// <summary>
        /// These auto-properties default to false and are passed to the query unchanged.
        /// </summary>
        public bool ShowCurrentPatientOnly
        {
            get;
            set;
        }

        public bool ShowCurrentEmployeeOnly
        {
            get;
            set;
        }

        /// <summary>
        /// No initializer, so EmployeeID stays null unless set, and null is passed to the query as
        /// is.
        /// </summary>
        private string _empid;
        public string EmployeeID
        {
            get { return _empid; }
            set
            {
                _empid = value;
            }
        }

        /// <summary>
        /// Linear scan for the first presentation whose Name matches exactly; null if none.
        /// </summary>
        public Presentation this[string name]
        {
            get
            {
                foreach (Presentation pr in this)
                {
                    if (pr.Name == name)
                        return pr;
                }

                return null;
            }
        }

        private bool _showAllRecentlyPlayed;
        public bool ShowAllRecentlyPlayed
        {
            get { return _showAllRecentlyPlayed; }
            set
            {
                _showAllRecentlyPlayed = value;
            }
        }
        #endregion

        /// <summary>
        /// Does not load; DiagFilter and TreatFilter start at 'All', and Search and PlaylistID
        /// start at ''.
        /// </summary>
        public MoviesPresNoUI()
        {
            string All = "All";

            _diagFilter = All;
            _treatFilter = All;
            _search = "";
            _playlistID = "";
        }

        /// <summary>
        /// Unlike MoviesPres.Load, a non-empty Search does not force search mode here; bSearching
        /// is used exactly as passed, so callers must pass true when searching.
        /// </summary>
        public void Load(bool bSearching)
        {
            // Clearing first means a failed query leaves the collection empty.
            this.Clear();

            AquariumPresentationList aqpl = new AquariumPresentationList();
            aqpl.DiagnosisFilter = _diagFilter;
            aqpl.IsSearching = bSearching;
            aqpl.PlaylistID = _playlistID;
            aqpl.SearchFilter = _search;
            aqpl.TreatmentFilter = _treatFilter;
            aqpl.ShowDeleted = _showDeleted;
            aqpl.ShowHidden = _showHidden;

            aqpl.PatID = _patid;
            aqpl.DateFrom = _datefrom;
            aqpl.DateTo = _dateto;

            aqpl.ShowOnlyCompleted = _showOnlyCompleted;
            aqpl.ShowAllRecentlyPlayed = _showAllRecentlyPlayed;

            aqpl.ShowCurrentPatientOnly = ShowCurrentPatientOnly;
            aqpl.ShowCurrentEmployeeOnly = ShowCurrentEmployeeOnly;
            aqpl.EmployeeID = EmployeeID;

            // All results are added in one pass on the caller's thread, each raising its own
            // change notification.
            if (aqpl.Load())
            {
                for (int i = 0; i < aqpl.Presentations.Count; i++)
                    this.Add(aqpl.Presentations[i]);
            }
        }

        /// <summary>
        /// Adds data when it is a Presentation and ignores anything else, returning null to fit the
        /// DispatcherOperationCallback shape.
        /// </summary>
        protected object snAdd(object data)
        {
            Presentation presentation = data as Presentation;
            if (presentation != null)
            {
                this.Add(presentation);
            }

            return null;
        }
    }
}
