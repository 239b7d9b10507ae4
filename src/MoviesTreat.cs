/*
 * Keeps an observable list of treatments that reloads from an AquariumTreatmentList whenever
 * Filter, Search or PlaylistID is set. It also loads once at construction, with Filter set to
 * 'All'.
 */
using System.Collections.ObjectModel;

namespace Imaging.SQL
{
    /// <summary>
    /// used for follow dolvista presentations and
    /// to bind to dropdowns
    /// </summary>
    public class MoviesTreat : ObservableCollection<Treatment>
    {
        #region Properties
        private string _filter;
        public string Filter
        {
            get { return _filter; }
            set
            {
                // Reloads in normal mode on every assignment, even an unchanged one; the search
                // text is still passed along.
                _filter = value;
                Load(false);
            }
        }

        private string _search;
        public string Search
        {
            get { return _search; }
            set
            {
                // Non-empty search text reloads in search mode and '' reloads in normal mode; null
                // is non-empty by this test, so it also searches.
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

        private string _playlistID;
        public string PlaylistID
        {
            get { return _playlistID; }
            set
            {
                _playlistID = value;
                Load(false);
            }
        }

        public Treatment this[string name]
        {
            get
            {
                // Returns the first treatment with exactly that name, or null.
                foreach (Treatment tr in this)
                {
                    if (tr.Name == name)
                        return tr;
                }

                return null;
            }
        }
        #endregion

        public MoviesTreat()
        {
            string All = "All";

            _filter = All;
            _search = "";
            _playlistID = "";
            Load(false);
        }

        public void Load(bool bSearching)
        {
            // Clears before querying, so a failed Load leaves the collection empty, and bound
            // views see a reset followed by one add per treatment.
            this.Clear();

            AquariumTreatmentList aqtl = new AquariumTreatmentList();
            aqtl.Filter = _filter;
            aqtl.Search = _search;
            aqtl.IsSearching = bSearching;
            aqtl.PlaylistID = _playlistID;
            if (aqtl.Load())
            {
                for (int i = 0; i < aqtl.Treatments.Count; i++)
                {
                    this.Add(aqtl.Treatments[i]);
                }
            }
        }
    }
}
