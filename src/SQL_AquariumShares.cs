/*
 * Reads the AquariumShares table, which links a presentation to a patient with an ordinal index,
 * into an observable collection, and adds new links. PatientShares loads every row when
 * constructed. The AddPatientShare overloads turn string ids into GUIDs with Guid.Parse, which
 * throws on malformed text, and pass them to the Guid, Guid overload that builds one T-SQL batch.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Imaging.SQL
{
  public class PatientShare : SQLRow
  {
    public Guid ID { get; set; }
    public int Index { get; set; }
    public Guid PresentationID { get; set; }
    public Guid PatientID { get; set; }

    public PatientShare()
    {
    }

    public PatientShare(Guid id, int index, Guid presid, Guid patid)
    {
      ID = id;
      Index = index;
      PresentationID = presid;
      PatientID = patid;
    }
  }

  public class PatientShares : ObservableCollection<PatientShare>
  {
    /// <summary>
    /// Hides the positional indexer: it finds a share by its Index value rather than by position
    /// and returns null when none matches. Rows with a NULL index carry -1.
    /// </summary>
    public new PatientShare this[int index]
    {
      get
      {
        foreach (PatientShare share in this)
        {
          if (share.Index == index)
            return (share);
        }
        return null;
      }
    }

    public PatientShares()
    {
      Load();
    }

    /// <summary>
    /// Returns false when there is no reader or no rows, leaving the collection empty.
    /// </summary>
    public bool Load()
    {
      this.Clear();
      dbConnection sql = new dbConnection();
      string qry = "SELECT shareID, shareIndex, presID, patID FROM AquariumShares ";
      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        while (reader.Read())
        {
          Guid id = reader.GetGuid(0);
          int index = reader.IsDBNull(1) ? -1 : reader.GetInt32(1);
          Guid presid = reader.IsDBNull(2) ? Guid.Empty : reader.GetGuid(2);
          Guid patid = reader.IsDBNull(3) ? Guid.Empty : reader.GetGuid(3);

          this.Add(new PatientShare(id, index, presid, patid));
        }
        return (true);
      }
      return (false);
    }

    public static bool AddPatientShare(string presid, string patid, int index)
    {
      return AddPatientShare(Guid.Parse(presid), Guid.Parse(patid), index);
    }

    public static bool AddPatientShare(Guid presid, string patid, int index)
    {
      return AddPatientShare(presid, Guid.Parse(patid), index);
    }

    public static bool AddPatientShare(string presid, Guid patid, int index)
    {
      return AddPatientShare(Guid.Parse(presid), patid, index);
    }

    public static bool AddPatientShare(Guid presid, Guid patid, int index)
    {
      dbConnection sql = new dbConnection();

      string qry = "DECLARE @INDEX INT ";
      // A negative index is replaced by the patient's current share count, so a patient with 3
      // shares gets index 3.
      if (index >= 0)
        qry += "SET @INDEX = " + index.ToString() + " ";
      else
        qry += "SET @INDEX = (SELECT COUNT(*) FROM AquariumShares WHERE patID = " + sql.sqlGUID(patid) + ") ";

      // Inserts only when no row links this presentation and patient yet. The method returns
      // whether ExecuteCommand gave a non-zero result.
      qry += "IF NOT EXISTS (SELECT * FROM AquariumShares WHERE presID = " + sql.sqlGUID(presid) + " AND patID = " + sql.sqlGUID(patid) + ") BEGIN ";
      qry += "INSERT INTO AquariumShares (shareIndex, presID, patID) VALUES (@INDEX, " + sql.sqlGUID(presid) + ", " + sql.sqlGUID(patid) + ") END";

      return (sql.ExecuteCommand(qry) != 0);
    }
  }
}
