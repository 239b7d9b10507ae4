/*
 * Keeps one email template, made of a header, a footer and a subject, stored in the AquariumEmail
 * table. The constructor loads all rows through dbAquariumEmails and adds one empty row when the
 * table has none. After that it always works on the first row. Getters read the cached row, and
 * each setter changes one field and then writes the whole row back at position 0.
 */
using System;

namespace Imaging.SQL
{
    public class AquariumEmail
    {
        private dbAquariumEmail _email;
        private dbAquariumEmails _emails;

        public AquariumEmail()
        {
            _emails = new dbAquariumEmails("", "");
            if (_emails.Rows.Count == 0)
            {
                _email = new dbAquariumEmail();
                _emails.Insert(_email);
            }
            else
            {
                // Load sorts by emailDescription, so when the table has several rows this picks
                // the first one in description order.
                _email = _emails.Rows[0];
            }

        }

        public String GetHeader()
        {
            return _email.Header;
        }

        public String GetFooter()
        {
            return _email.Footer;
        }

        public String GetSubject()
        {
            return _email.Subject;
        }

        public void SetHeader(String header)
        {
            _email.Header = header;
            // Position 0 is the row picked or inserted in the constructor, so all three fields are
            // written again, not only the header.
            _emails.Update(0, _email);
        }

        public void SetFooter(String footer)
        {
            _email.Footer = footer;
            _emails.Update(0, _email);
        }

        public void SetSubject(String subject)
        {
            _email.Subject = subject;
            _emails.Update(0, _email);
        }
    }
}
