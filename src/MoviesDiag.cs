/*
 * Keeps an observable list of diagnoses in step with the database. Constructing the object or
 * setting Search or PlaylistID clears the collection and refills it from an AquariumDiagnosisList
 * built from the current values.
 */
using System.Collections.ObjectModel;

namespace Imaging.SQL
{
    /// <summary>
    /// used for follow dolvista presentations and
    /// to bind to dropdowns
    /// </summary>
    public class MoviesDiag : ObservableCollection<Diagnosis>
    {
        #region Properties
        private string _search;
        public string Search
        {
            get { return _search; }
            // Every assignment reloads, even with the same value; non-empty text runs a search and
            // '' loads normally, while null counts as non-empty and also searches.
            set
            {
                _search = value;
            
                if(_search != "")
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
            // Reloads without search mode, though the current search text is still passed along.
            set
            {
                _playlistID = value;
                Load(false);
            }
        }

        public Diagnosis this[string name]
        {
            get
            {
                // Linear scan returning the first diagnosis with exactly that name, or null.
                foreach (Diagnosis da in this)
                {
                    if (da.Name == name)
                        return da;
                }

                return null;
            }
        }
        #endregion

        public MoviesDiag()
        {
            _search = "";
            _playlistID = "";
            Load(false);
        }

        private void Load(bool bSearching)
        {
            // Clears first, so a failed load leaves the collection empty.
            this.Clear();

            AquariumDiagnosisList aqdgl = new AquariumDiagnosisList();
            aqdgl.IsSearching = bSearching;
            aqdgl.Search = _search;
            aqdgl.PlaylistID = _playlistID;
            if (aqdgl.Load())
            {
                for (int i = 0; i < aqdgl.Diagnoses.Count; i++)
                {
                    this.Add(aqdgl.Diagnoses[i]);
                }
            }
        }
    }
}
