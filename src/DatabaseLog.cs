/*
 * Records movie play events as rows of the DatabaseLog table. Both public methods hand a fixed
 * code to the private Log: AQPLAY with amount 0 when a movie starts, and AQFINISH with the percent
 * when it stops. Log sends one parameterised INSERT through the connection shared from SQLTable.
 * The server makes the row ID and time with NEWID() and GETDATE().
 */
using System;
using System.Data;

namespace Imaging.SQL
{
    /// <summary>
    /// Writes the play log that Recently Played reads back: an AQPLAY row when a movie starts and
    /// an AQFINISH row with the percent played when it stops.
    /// </summary>
    public class DatabaseLog : SQLTable
    {
        public bool LogAQMoviePlayed(string presID, string patid, string empid)
        {
            return Log("AQPLAY", presID, patid, empid, 0);
        }

        public bool LogAQMovieFinished(string presID, string patid, string empid, int percent)
        {
            return Log("AQFINISH", presID, patid, empid, percent);
        }

        private bool Log(string code, string presID, string patid, string empid, int amount)
        {
            string query = "INSERT INTO DatabaseLog (dlID, ltCode, dlDate, dlAmount, patID, empID, dlOldID, dlCompName, dlProgramVersion) " +
                           "VALUES (NEWID(), @code, GETDATE(), @amount, @patID, @empID, @presID, @compName, @version)";

            dbQueryParameters parameters = new dbQueryParameters();
            parameters.Add("@code", SqlDbType.NVarChar, code);
            parameters.Add("@amount", SqlDbType.Decimal, (decimal)amount);
            // An empty patient or employee ID is stored as NULL. A text that is not a GUID throws
            // before anything is sent.
            parameters.AddGuid("@patID", patid);
            parameters.AddGuid("@empID", empid);
            // The presentation ID goes into dlOldID as plain text, so it is never checked as a
            // GUID.
            parameters.Add("@presID", SqlDbType.NVarChar, presID);
            parameters.Add("@compName", SqlDbType.NVarChar, DolphinSettings.ComputerName);
            parameters.Add("@version", SqlDbType.NVarChar, typeof(DatabaseLog).Assembly.GetName().Version.ToString());

            return sql.ExecuteCommand(query, parameters) > 0;
        }
    }
}
