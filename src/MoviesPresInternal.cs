/*
 * Keeps an observable collection of internal media presentations. It is filled synchronously from
 * AquariumPresentationList.LoadInternalMedia with only the ShowHidden filter applied.
 */
using System.Collections.ObjectModel;

namespace Imaging.SQL
{
    /// <summary>
    /// Used to follow dolvista presentation for internal web media.
    /// </summary>
    public class MoviesPresInternal : ObservableCollection<Presentation>
    {
        #region Properties

        private bool _showHidden;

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

        /// <summary>
        /// The setter reloads on every assignment, even when the value is unchanged.
        /// </summary>
        public bool ShowHidden
        {
            get { return _showHidden; }
            set
            {
                _showHidden = value;
                //When show hidden changes, reload
                Load();
            }
        }

        #endregion

        /// <summary>
        /// The initial load excludes hidden items, since the flag starts false.
        /// </summary>
        public MoviesPresInternal()
        {
            //Initial load
            Load();
        }

        public void Load()
        {
            // Clears before querying, so a failed load leaves the collection empty.
            this.Clear();

            AquariumPresentationList aqpl = new AquariumPresentationList();
            aqpl.ShowHidden = _showHidden;
            if (aqpl.LoadInternalMedia())
            {
                for (int i = 0; i < aqpl.Presentations.Count; i++)
                {
                    this.Add(aqpl.Presentations[i]);
                }
            }
        }
    }
}
