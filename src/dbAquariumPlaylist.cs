/*
 * Holds one playlist's ID, name, description, index and default flag as plain properties, and
 * nothing here reads or writes the database. IsLibrary has no setter, so whether an entry is a
 * library entry is fixed when it is constructed.
 */
using System;

namespace Imaging.SQL
{
    /// <summary>
    /// Row of AquariumPlaylists, or a built-in library entry when isLibrary is set.
    /// </summary>
    [Serializable]
    public class dbAquariumPlaylist : SQLRow
    {
        private string _id;
        private string _name;
        private string _description;
        private int _index;
        private bool _isDefault;
        private bool _isLibrary;

        /// <summary>
        /// Stores each argument as given, with no checks, so a null or empty ID or name is kept.
        /// </summary>
        public dbAquariumPlaylist(string id, string name, string description, int index, bool isDefault, bool isLibrary)
        {
            _id = id;
            _name = name;
            _description = description;
            _index = index;
            _isDefault = isDefault;
            _isLibrary = isLibrary;
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        public bool IsLibrary
        {
            get { return _isLibrary; }
        }
    }
}
