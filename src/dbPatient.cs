/*
 * Reads a patient and what hangs off it into the Patient, Timepoints, Timepoint and Phones types.
 * A dbPatient constructor runs one parameterised SELECT on Patients, copies the first row into the
 * inherited fields and then loads that patient's timepoints. Each dbTimepoint loads its own images
 * as it is built. The patient, timepoint and phone queries here all use the static connection kept
 * on dbPatient.
 */
using System;
using System.Data;

namespace Imaging.SQL
{
    /// <summary>
    /// Patient read from the Patients table, by Dolphin ID (patOtherID) or by ID, with its
    /// timepoints from Timepoints. A patient that is not found stays empty.
    /// </summary>
    public class dbPatient : Patient
    {
        internal static dbConnection sql = new dbConnection();

        /// <summary>
        /// The column order fixes the reader indexes 0 to 9 used in Load. The trailing space lets a
        /// WHERE be appended.
        /// </summary>
        private const string SelectPatient = "SELECT patID, patOtherID, patFirstName, patLastName, patPhone1, patPhone2, patNotes, patBirthdate, patGender, patNorm FROM Patients ";

        /// <summary>
        /// _dolphinID is set before Load, so a patient that is not found still reports the Dolphin
        /// ID it was asked for. The Guid constructor does the same with _id.
        /// </summary>
        public dbPatient(string dolphinID)
        {
            _dolphinID = dolphinID;
            dbQueryParameters parameters = new dbQueryParameters();
            parameters.Add("@id", SqlDbType.NVarChar, dolphinID);
            Load(SelectPatient + "WHERE patOtherID = @id", parameters);
        }

        public dbPatient(Guid id)
        {
            _id = id;
            dbQueryParameters parameters = new dbQueryParameters();
            parameters.Add("@id", SqlDbType.UniqueIdentifier, id);
            Load(SelectPatient + "WHERE patID = @id", parameters);
        }

        private void Load(string query, dbQueryParameters parameters)
        {
            // Created before the query, so a patient that is not found has an empty timepoint list
            // rather than none.
            _timepoints = new dbTimepoints();

            DataTableReader reader = sql.OpenRecordset(query, parameters);
            // Only the first row is used. If several patients share a patOtherID, the query has no
            // ORDER BY, so which one comes first is up to the server.
            if (reader == null || !reader.Read())
                return;

            _id = reader.GetGuid(0);
            _dolphinID = reader.IsDBNull(1) ? "" : reader.GetString(1);
            _firstname = reader.IsDBNull(2) ? "" : reader.GetString(2);
            _lastname = reader.IsDBNull(3) ? "" : reader.GetString(3);
            _phone1 = reader.IsDBNull(4) ? "" : reader.GetString(4);
            _phone2 = reader.IsDBNull(5) ? "" : reader.GetString(5);
            _notes = reader.IsDBNull(6) ? "" : reader.GetString(6);
            _birthdate = reader.IsDBNull(7) ? DateTime.MinValue : reader.GetDateTime(7);
            _gender = reader.IsDBNull(8) ? "" : reader.GetString(8);
            _norm = reader.IsDBNull(9) ? 0 : reader.GetInt32(9);

            _timepoints.Load("WHERE patID = " + sql.sqlGUID(_id));
        }

        /// <summary>
        /// The number of timepoints of the patient with this Dolphin ID; 0 when there is none.
        /// </summary>
        public static int GetTimepointCount(string dolphinID)
        {
            dbQueryParameters parameters = new dbQueryParameters();
            parameters.Add("@id", SqlDbType.NVarChar, dolphinID);
            object count = sql.ExecuteScalar("SELECT COUNT(*) FROM Timepoints T JOIN Patients P ON T.patID = P.patID WHERE P.patOtherID = @id", parameters);
            // COUNT(*) already gives 0 when nothing matches; the null and DBNull checks cover a
            // scalar call that returns no value.
            return (count == null || count == DBNull.Value) ? 0 : Convert.ToInt32(count);
        }
    }

    public class dbTimepoints : Timepoints
    {
        /// <summary>
        /// Matches by TPCode, as the file-based timepoints do.
        /// </summary>
        public override Timepoint GetTimepointAtIndex(int index)
        {
            // The index is matched against the code text, not the position. Index 3 finds the
            // timepoint whose code is "3", not the fourth one, and a code of "03" never matches.
            foreach (Timepoint tp in this)
                if (tp.TPCode == index.ToString())
                    return tp;
            return null;
        }

        public override void Load(string where)
        {
            Clear();
            DataTableReader reader = dbPatient.sql.OpenRecordset("SELECT tpID, tpCode, tpDescription, tpDate FROM Timepoints " + where + " ORDER BY tpDate", false);
            if (reader == null)
                return;
            while (reader.Read())
            {
                Add(new dbTimepoint(reader.GetGuid(0),
                    reader.IsDBNull(1) ? "" : reader.GetString(1),
                    reader.IsDBNull(2) ? "" : reader.GetString(2),
                    reader.IsDBNull(3) ? DateTime.MinValue : reader.GetDateTime(3)));
            }
        }
    }

    public class dbTimepoint : Timepoint
    {
        private Guid _tpid;

        /// <summary>
        /// Images load as each timepoint is built. A patient with three timepoints therefore costs
        /// a patient query, a timepoint query and three image loads.
        /// </summary>
        public dbTimepoint(Guid id, string code, string description, DateTime date)
        {
            _tpid = id;
            _tpcode = code;
            _desc = description;
            _date = date;
            LoadImages();
        }

        public override void LoadImages()
        {
            _images = new dbTimepointImages();
            _images.Load("WHERE tpID = " + dbPatient.sql.sqlGUID(_tpid));
        }
    }

    public class dbPhones : Phones
    {
        public override void Load(string where)
        {
            Clear();
            DataTableReader reader = dbPatient.sql.OpenRecordset("SELECT phoneID, phoneType, phoneNumber, phoneIndex FROM Phones " + where + " ORDER BY phoneIndex", false);
            if (reader == null)
                return;
            while (reader.Read())
            {
                dbPhone phone = new dbPhone();
                phone.ID = reader.GetGuid(0);
                phone.Type = reader.IsDBNull(1) ? "" : reader.GetString(1);
                phone.Number = reader.IsDBNull(2) ? "" : reader.GetString(2);
                phone.Index = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                Add(phone);
            }
        }
    }

    public class dbPhone : Phone
    {
    }

    /// <summary>
    /// A patient's doctor; the Patient base only names the type.
    /// </summary>
    public class Doctor
    {
    }
}
