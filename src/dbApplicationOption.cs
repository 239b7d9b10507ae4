/*
 * Plain data holder for one row of the ApplicationOptions table. dbApplicationOptions.Load builds
 * these, and its Insert and Update take them as input. ID holds the row GUID as a string and is
 * set only when a row is loaded or after a successful Insert. Key names the option, Value holds
 * its text and Description a label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Imaging.SQL
{
    public class dbApplicationOption
    {
        private string _id;
        private string _key;
        private string _value;
        private int _status;
        private string _description;

        /// <summary>
        /// A new option starts with Status 1. Any other field stays null until it is set.
        /// </summary>
        public dbApplicationOption()
        {
            _status = 1;
        }

        public dbApplicationOption(string id, string key, string value, int status, string description)
        {
            _id = id;
            _key = key;
            _value = value;
            _status = status;
            _description = description;

        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

    }
}
