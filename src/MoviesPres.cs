/*
 * Keeps an observable collection of presentations that reloads from an AquariumPresentationList
 * using the filters held here. Changing DiagFilter, TreatFilter, Search or PlaylistID reloads at
 * once, while the other filters are only stored and take effect at the next explicit Load. Loaded
 * presentations are not added directly but queued on the application dispatcher at background
 * priority. Each new Load aborts the adds still queued from the previous one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Imaging.SQL
{
    /// <summary>
    /// Used to follow dolvista presentation for database.
    /// </summary>
    public class MoviesPres : ObservableCollection<Presentation>
    {
        #region Properties

        private string _diagFilter;
        public string DiagFilter
        {
            get { return _diagFilter; }
            set
            {
                // Reloads only on a real change, so assigning the same filter twice costs one
                // query.
                if (_diagFilter != value)
                {
                    _diagFilter = value;
                    Load(false);
                }
            }
        }

        private string _treatFilter;
        public string TreatFilter
        {
            get { return _treatFilter; }
            set
            {
                if (_treatFilter != value)
                {
                    _treatFilter = value;
                    Load(false);
                }
            }
        }

        private string _search;
        public string Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;

                    if (_search != "")
                    {
                        Load(true);
                    }
                    else
                    {
                        Load(false);
                    }
                }
            }
        }

        private string _playlistID;
        public string PlaylistID
        {
            get { return _playlistID; }
            set
            {
                // Unlike the filters above, this reloads on every assignment, even with the same
                // value.
                _playlistID = value;
                Load(false);
            }
        }

        /// <summary>
        /// This and the following filter setters only store their value; call Load to apply them.
        /// </summary>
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
        /// Sees only presentations the dispatcher has already added, so right after Load it may
        /// return null for an item that is still queued.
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
        #endregion

        //Used to abort any operations if needed
        List<DispatcherOperation> m_DispOPList = new List<DispatcherOperation>();

        /// <summary>
        /// Does not load; the filters start at 'All', and data first appears after a reloading
        /// setter or an explicit Load.
        /// </summary>
        public MoviesPres()
        {
            string All = "All";

            _diagFilter = All;
            _treatFilter = All;
            _search = "";
            _playlistID = "";
        }

        public void Load(bool bSearching)
        {
            // Any non-empty search text forces search mode, whatever the caller passed.
            if (_search != "")
                bSearching = true;

            this.Clear();

            // Aborting the previous Load's pending adds keeps stale items from landing after the
            // Clear; Abort on an operation that already ran returns false and does nothing.
            foreach (DispatcherOperation op in m_DispOPList)
            {
                op.Abort();
            }

            m_DispOPList.Clear();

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

            if (aqpl.Load())
            {
                //4.0 use BeginInvoke
                Application app = Application.Current;

                // Application.Current must be non-null, so this needs a running WPF application;
                // each item is queued separately, so the collection fills after Load returns and
                // Count is 0 right after it.
                for (int i = 0; i < aqpl.Presentations.Count; i++)
                {
                    //Add on a low priority
                    m_DispOPList.Add(app.Dispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)snAdd, aqpl.Presentations[i]));
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher for each queued item and ignores data that is not a Presentation.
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
