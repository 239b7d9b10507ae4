/*
 * Data holder for one row of the AquariumEmail table. dbAquariumEmails.Load builds these and
 * AquariumEmail reads and changes them. The parameterless constructor leaves every field null, and
 * dbAquariumEmails.Insert passes those fields to sql.sqlString as they are before setting ID to
 * the new GUID. The full constructor takes its arguments in the order id, description, header,
 * footer, subject, not in field order.
 */
using System.Windows;
using System.Windows.Controls;

namespace Imaging.SQL
{
    public class dbAquariumEmail : SQLRow
    {
        private string _id;
        private string _footer;
        private string _header;
        private string _description;
        private string _subject;

        public dbAquariumEmail()
        {
        }

        public dbAquariumEmail(string id, string description, string header, string footer, string subject)
        {
            _id = id;
            _description = description;
            _header = header;
            _footer = footer;
            _subject = subject;
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
    }
}
