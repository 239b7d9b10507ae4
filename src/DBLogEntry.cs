/*
 * Holds one log record as a plain serializable row: start and end times, an integer percent, a
 * note, patient, presentation and employee identifiers, employee and patient names, the computer
 * name and the program version. Values are set through the full constructor or copied from another
 * entry. Every property reads or writes its value with no checks or conversions.
 */
using System;
using System.Windows;

namespace Imaging.SQL
{
    /// <summary>
    /// Serializable lets the runtime serialize this row's fields, including the hidden backing
    /// fields of the two auto-properties.
    /// </summary>
    [Serializable]
    public class DBLogEntry : SQLRow
    {
        #region Properties

        /// <summary>
        /// Each field backs exactly one property below and stays null or the type default until a
        /// constructor assigns it.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        private int _percent;
        private string _note;
        private string _patid;
        private string _patOtherID;
        private string _presid;
        private string _empid;
        private string _empfirstname;
        private string _emplastname;
        private string _comp;
        private string _progver;
        
        public DateTime StartTime
        {
            get { return _start; }
            set { _start = value; }
        }

        public DateTime EndTime
        {
            get { return _end; }
            set { _end = value; }
        }

        /// <summary>
        /// No range is enforced here, so values below 0 or above 100 are stored as given.
        /// </summary>
        public int Percent
        {
            get { return _percent; }
            set { _percent = value; }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        public string PatID
        {
            get { return _patid; }
            set { _patid = value; }
        }

        public string PatOtherID
        {
            get { return _patOtherID; }
            set { _patOtherID = value; }
        }

        public string PatFirstName
        {
            get;
            set;
        }

        public string PatLastName
        {
            get;
            set;
        }

        public string PresID
        {
            get { return _presid; }
            set { _presid = value; }
        }

        public string EmpID
        {
            get { return _empid; }
            set { _empid = value; }
        }

        public string EmpFirstName
        {
            get { return _empfirstname; }
            set { _empfirstname = value; }
        }

        public string EmpLastName
        {
            get { return _emplastname; }
            set { _emplastname = value; }
        }

        public string ComputerName
        {
            get { return _comp; }
            set { _comp = value; }
        }

        public string ProgramVersion
        {
            get { return _progver; }
            set { _progver = value; }
        }

        #endregion

        /// <summary>
        /// Arguments are assigned in order through the property setters; patFirstName and
        /// patLastName come last in the parameter list, after progVer, not beside the other patient
        /// values.
        /// </summary>
        public DBLogEntry(DateTime startTime, DateTime endTime, int percent, string note, string patID, string patOtherID, string presID,
                            string empID, string empFirstName, string empLastName, string compName, string progVer, 
                            string patFirstName, string patLastName)
        {
            StartTime = startTime;
            EndTime = endTime;
            Percent = percent;
            Note = note;
            PatID = patID;
            PatOtherID = patOtherID;
            PresID = presID;
            EmpID = empID;
            EmpFirstName = empFirstName;
            EmpLastName = empLastName;
            ComputerName = compName;
            ProgramVersion = progVer;
            PatFirstName = patFirstName;
            PatLastName = patLastName;
        }

        /// <summary>
        /// Copies the values assigned below from entry, which must not be null; PatFirstName and
        /// PatLastName are not assigned here and stay null on the new entry.
        /// </summary>
        public DBLogEntry(DBLogEntry entry)
        {
            StartTime = entry.StartTime;
            EndTime = entry.EndTime;
            Percent = entry.Percent;
            Note = entry.Note;
            PatID = entry.PatID;
            PatOtherID = entry.PatOtherID;
            PresID = entry.PresID;
            EmpID = entry.EmpID;
            EmpFirstName = entry.EmpFirstName;
            EmpLastName = entry.EmpLastName;
            ComputerName = entry.ComputerName;
            ProgramVersion = entry.ProgramVersion;
        }
    }
}
