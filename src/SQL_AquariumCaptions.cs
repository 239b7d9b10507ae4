/*
 * Maps rows of the AquariumCaptions table to Caption objects and back by building SQL text that
 * runs through the inherited sql connection. AquariumCaptionList reads rows into a List<Caption>
 * and performs insert, update and soft delete, where a captStatus of 0 marks a removed caption and
 * 1 an active one. Caption wraps one row and routes its Load, SaveToDB and AddToDB through a
 * temporary AquariumCaptionList filtered to its own captID. Captions is an observable collection
 * for WPF binding that holds one presentation's captions and adds, reactivates, deletes or hides
 * them by case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Media;

namespace Imaging.SQL
{
  /// <summary>
  /// The cached _captions list is changed only after ExecuteCommand reports at least one affected
  /// row, so a failed statement leaves the list as it was.
  /// </summary>
  public class AquariumCaptionList : SQLTable
  {
    private List<Caption> _captions;

    public List<Caption> Captions
    {
      get { return _captions; }
    }

    public AquariumCaptionList()
    {
      _captions = new List<Caption>();
    }

    public AquariumCaptionList(string presid, string orderby, bool includehidden)
    {
      _captions = new List<Caption>();
      this.Load(presid, orderby, includehidden);
    }

    /// <summary>
    /// Builds the filter step by step. For example, presid "" with includeHidden false gives
    /// "SELECT COUNT(*) FROM AquariumCaptions WHERE captStatus = 1". The method returns 0 when
    /// there is no reader or the count is NULL.
    /// </summary>
    public int GetCaptionCount(string presid, bool includeHidden)
    {
      string qry = "SELECT COUNT(*) FROM AquariumCaptions";
      if (presid.Length > 0)
        qry += " WHERE presID = " + sql.sqlString(presid);
      if (includeHidden == false)
      {
        if (presid.Length > 0)
          qry += " AND captStatus = 1";
        else
          qry += " WHERE captStatus = 1";
      }

      int recCount = 0;
      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        if (reader.Read())
          recCount = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
      }
      return (recCount);
    }

    /// <summary>
    /// where and orderby are appended as they are, so each must be a whole clause that begins with
    /// WHERE or ORDER BY. For example, where "WHERE presID = X" with includeHidden false and an
    /// empty orderby gives "... WHERE presID = X AND captStatus = 1 ORDER BY captStart".
    /// </summary>
    public bool Load(string where, string orderby, bool includeHidden)
    {
      _captions.Clear();

      string qry = "SELECT captID, captName, captStart, captEnd, captStatus, presID";
      qry += " FROM AquariumCaptions ";
      if (where.Length > 0)
        qry += " " + where;
      if (includeHidden == false)
      {
        if (where.Length > 0)
          qry += " AND captStatus = 1";
        else
          qry += " WHERE captStatus = 1";
      }
      if (orderby.Length > 0)
        qry += " " + orderby;
      else
        qry += " ORDER BY captStart";

      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        while (reader.Read())
        {
          string name = reader.IsDBNull(1) ? "" : reader.GetString(1);
          string starttime = reader.IsDBNull(2) ? "" : reader.GetString(2);
          string endtime = reader.IsDBNull(3) ? "" : reader.GetString(3);
          // A NULL status counts as 1, so the caption stays visible. The column is read as a byte.
          int status = reader.IsDBNull(4) ? 1 : reader.GetByte(4);
          string pid = (!reader.IsDBNull(5) ? reader.GetGuid(5).ToString() : "");

          // captID is read with no NULL check, unlike the other columns.
          Caption capt = new Caption(reader.GetGuid(0).ToString(), pid, name, starttime, endtime, status);
          _captions.Add(capt);
        }
      }
      return (true);
    }

    /// <summary>
    /// Returns false for an empty name and for any existing row with the same name and
    /// presentation, even after reactivating a soft-deleted match. In that case capt.ID is set to
    /// the matching row's ID.
    /// </summary>
    public bool Insert(Caption capt)
    {
      if (capt.Name == "")
        return (false);

      // check for a record that matches
      string qry = "SELECT captID, captStatus FROM AquariumCaptions WHERE captName = " + sql.sqlString(capt.Name) +
                   " and presID = " + sql.sqlString(capt.PresID);
      DataTableReader reader = sql.OpenRecordset(qry, false);
      // A null reader takes this branch with status 1, so a failed lookup returns false and
      // inserts nothing.
      if (reader == null || reader.HasRows)
      {
        if (reader != null && reader.Read())
          capt.ID = reader.GetGuid(0).ToString();

        int status = reader == null ? 1 : reader.IsDBNull(1) ? 0 : reader.GetByte(1);

        // existing but deleted, so reactivate this one
        if (status == 0)
        {
          qry = "UPDATE AquariumCaptions SET captStatus = 1 WHERE captID = " + sql.sqlGUID(capt.ID);
          sql.ExecuteCommand(qry);
        }

        return (false);
      }

      // The GUID is made on the client, and it is stored in capt.ID only once the insert reports
      // rows.
      string captionid = Guid.NewGuid().ToString();

      qry = "INSERT INTO AquariumCaptions (captID, presID, captName, captStart, captEnd, captStatus) ";
      // The N prefix sends captName as a Unicode literal. Status is written as a bare number.
      qry += "VALUES (" + sql.sqlGUID(captionid) + ", " + sql.sqlGUID(capt.PresID) + ", N" + sql.sqlString(capt.Name) + ", " + 
              sql.sqlString(capt.StartTime)  + ", " + sql.sqlString(capt.EndTime) + ", " + capt.Status.ToString() + ")";

      if (sql.ExecuteCommand(qry) > 0)
      {
        capt.ID = captionid;
        _captions.Add(capt);
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Only the name and start time are written to the database, yet the cached entry also takes
    /// EndTime and Status from capt. The WHERE clause uses the cached entry's ID, so capt.ID only
    /// has to be non-empty.
    /// </summary>
    public bool Update(int index, Caption capt)
    {
      if (index >= _captions.Count || capt.ID == "")
        return (false);

      string qry = "UPDATE AquariumCaptions SET captName = N" + sql.sqlString(capt.Name) + ", captStart = " + sql.sqlString(capt.StartTime);
      qry += " WHERE captID = " + sql.sqlGUID(_captions[index].ID);

      if (sql.ExecuteCommand(qry) > 0)
      {
        _captions[index].Name = capt.Name;
        _captions[index].StartTime = capt.StartTime;
        _captions[index].EndTime = capt.EndTime;
        _captions[index].Status = capt.Status;
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Soft delete: the row stays in the table with captStatus 0 and is dropped from the cached
    /// list.
    /// </summary>
    public bool Delete(int index)
    {
      if (index >= _captions.Count)
        return (false);

      string qry = "UPDATE AquariumCaptions SET captStatus = 0 WHERE captID = " + sql.sqlGUID(_captions[index].ID);

      if (sql.ExecuteCommand(qry) > 0)
      {
        _captions.RemoveAt(index);
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Soft delete by id. It leaves _captions untouched.
    /// </summary>
    public bool Delete(string id)
    {
      string qry = "UPDATE AquariumCaptions SET captStatus = 0 WHERE captID = " + sql.sqlGUID(id);

      return sql.ExecuteCommand(qry) > 0;
    }
  }

  /// <summary>
  /// One caption row. Foreground and Visible turn Status into display values for WPF binding.
  /// </summary>
  [Serializable()]
  public class Caption : SQLRow
  {
    private string _id;
    private string _presid;
    private string _name;
    private string _starttime;
    private string _endtime;
    private int _status;
    private bool _forceVisible;

    public Caption()
    {
      _forceVisible = false;
    }

    public Caption(string id, string presid, string name, string starttime, string endtime, int status)
    {
      ID = id;
      PresID = presid;
      Name = name;
      StartTime = starttime;
      EndTime = endtime;
      Status = status;
      _forceVisible = false;
    }

    /// <summary>
    /// Copies every stored value except ForceVisible, which starts as false again.
    /// </summary>
    public Caption(Caption captcopy)
    {
      ID = captcopy.ID;
      Name = captcopy.Name;
      PresID = captcopy.PresID;
      StartTime = captcopy.StartTime;
      EndTime = captcopy.EndTime;
      Status = captcopy.Status;
      _forceVisible = false;
    }

    /// <summary>
    /// The temporary list is loaded with includeHidden false, so a caption with status 0 is not
    /// found and Load returns false.
    /// </summary>
    public bool Load(string id)
    {
      AquariumCaptionList clist = new AquariumCaptionList("WHERE captID = " + sql.sqlGUID(id), "", false);

      if (clist.Captions.Count == 1)
      {
        ID = clist.Captions[0].ID;
        PresID = clist.Captions[0].PresID;
        Name = clist.Captions[0].Name;
        StartTime = clist.Captions[0].StartTime;
        EndTime = clist.Captions[0].EndTime;
        Status = clist.Captions[0].Status;

        return (true);
      }
      return (false);
    }

    // save our version to the database
    public bool SaveToDB()
    {
      AquariumCaptionList clist = new AquariumCaptionList("WHERE captID = " + sql.sqlGUID(_id), "", false);

      return (clist.Captions.Count == 1 && clist.Update(0, this));
    }

    /// <summary>
    /// Insert fills ID on success. It returns false when a matching row already exists, even if
    /// that row was reactivated.
    /// </summary>
    public bool AddToDB()
    {
      AquariumCaptionList clist = new AquariumCaptionList();
      return (clist.Insert(this));
    }

    /// <summary>
    /// Soft delete that keeps the row. DeleteFromDB below removes the row outright. Both set the
    /// local Status to 0 only on success.
    /// </summary>
    public bool RemoveFromDB()
    {
      if (ID != "")
      {
        string qry = "UPDATE AquariumCaptions SET captStatus = 0 WHERE captID = " + sql.sqlGUID(ID);
        if (sql.ExecuteCommand(qry) > 0)
        {
          Status = 0;
          return (true);
        }
      }
      return (false);
    }

    public bool DeleteFromDB()
    {
      if (ID != "")
      {
        string qry = "DELETE FROM AquariumCaptions WHERE captID = " + sql.sqlGUID(ID);
        if (sql.ExecuteCommand(qry) > 0)
        {
          Status = 0;
          return (true);
        }
      }
      return (false);
    }

    /// <summary>
    /// Runs only for a caption whose Status is not already 1, and sets Status to 1 after the update
    /// succeeds.
    /// </summary>
    public bool Reactivate()
    {
      if (ID != "" && Status != 1)
      {
        string qry = "UPDATE AquariumCaptions SET captStatus = 1 WHERE captID = " + sql.sqlGUID(ID);
        if (sql.ExecuteCommand(qry) > 0)
        {
          Status = 1;
          return (true);
        }
      }
      return (false);
    }

    public string ID
    {
      get { return _id; }
      set { _id = value; }
    }

    public string PresID
    {
      get { return _presid; }
      set { _presid = value; }
    }

    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public string StartTime
    {
      get { return _starttime; }
      set { _starttime = value; }
    }

    public string EndTime
    {
      get { return _endtime; }
      set { _endtime = value; }
    }

    public int Status
    {
      get { return _status; }
      set { _status = value; }
    }

    public bool ForceVisible
    {
      get { return _forceVisible; }
      set { _forceVisible = value; }
    }

    /// <summary>
    /// Soft-deleted captions are drawn in crimson, the rest in black.
    /// </summary>
    public Brush Foreground
    {
      get
      {
        if (_status == 0)
          return Brushes.Crimson;
        else
          return Brushes.Black;
      }
    }

    /// <summary>
    /// Status 0 collapses the item unless ForceVisible is set, which lets hidden captions be shown
    /// on demand.
    /// </summary>
    public Visibility Visible
    {
      get
      {
        if (_status == 0 && _forceVisible == false)
          return Visibility.Collapsed;
        else
          return Visibility.Visible;
      }
    }
  }

  /// <summary>
  /// Observable list of one presentation's captions, meant to be bound to UI controls.
  /// </summary>
  public class Captions : ObservableCollection<Caption>
  {
    /// <summary>
    /// Finds the first caption whose name matches exactly, case-sensitive, and returns null when
    /// none does. The add and remove methods compare names case-insensitively instead.
    /// </summary>
    public Caption this[string Name]
    {
      get
      {
        foreach (Caption cap in this)
        {
          if (cap.Name == Name)
            return (cap);
        }
        return null;
      }
    }

    /// <summary>
    /// Defaults to true. Load stores it, AddCaption reuses it when reloading, and RemoveCaption
    /// checks it.
    /// </summary>
    private bool _includeHidden = true;

    public Captions(string presid)
    {
      Load(presid, _includeHidden);
    }
    public Captions(string presid, bool includeHidden)
    {
      _includeHidden = includeHidden;
      Load(presid, _includeHidden);
    }

    /// <summary>
    /// Counts only active captions. An empty presID adds no presentation filter, so captions of all
    /// presentations are counted.
    /// </summary>
    public static bool AreCaptionsPresent(string presID)
    {
      AquariumCaptionList list = new AquariumCaptionList();
      return (list.GetCaptionCount(presID, false) > 0);
    }


    public bool Load(string presID, bool includeHidden)
    {
      this.Clear();
      _includeHidden = includeHidden;

      AquariumCaptionList list = new AquariumCaptionList();
      // The collection is not an SQLTable, so it creates its own dbConnection to format the GUID.
      dbConnection sql = new dbConnection();
      // The empty orderby makes AquariumCaptionList.Load sort by captStart.
      list.Load("WHERE presID = " + sql.sqlGUID(presID), "", includeHidden);

      for (int i = 0; i < list.Captions.Count; i++)
      {
        this.Add(list.Captions[i]);
      }
      return (true);
    }

    /// <summary>
    /// A case-insensitive name match already in the collection is reactivated if inactive, which
    /// returns true, and otherwise returns false. A new caption that is inserted causes a full
    /// reload, so it shows up in captStart order.
    /// </summary>
    public bool AddCaption(string presid, string name, string starttime)
    {
      int count;

      // check what's already here
      for (count = 0; count < this.Count; count++)
      {
        if (this[count].Name.ToLower() == name.ToLower() && this[count].PresID == presid)
        {
          if ( this[count].Status != 1 && this[count].Reactivate() )
            return (true);

          return (false);
        }
      }

      Caption capt = new Caption("", presid, name, starttime, "", 1);
      AquariumCaptionList alist = new AquariumCaptionList();

      // When Insert finds a matching row in the database, it may reactivate that row but returns
      // false, so the collection is not reloaded.
      if ( alist.Insert(capt) )
      {
        Load(presid, _includeHidden);
        return (true);
      }
      return (false);
    }
    /// <summary>
    /// Hard-deletes through Capt.DeleteFromDB, which uses Capt's own ID, then removes the first
    /// entry with the same name and presentation.
    /// </summary>
    public bool DeleteCaption(Caption Capt)
    {
      for (int count = 0; count < this.Count; count++)
      {
        if (this[count].Name.ToLower() == Capt.Name.ToLower() && this[count].PresID == Capt.PresID)
        {
          if (Capt.DeleteFromDB())
          {
            this.RemoveAt(count);
            return (true);
          }
          return (false);
        }
      }
      return (false);
    }
    public bool RemoveCaption(string presid, string name)
    {
      for (int count = 0; count < this.Count; count++)
      {
        if (this[count].Name.ToLower() == name.ToLower() && this[count].PresID == presid)
        {
          AquariumCaptionList alist = new AquariumCaptionList();
          // Soft delete by the ID of the matching entry in the collection.
          if (alist.Delete(this[count].ID))
          {
            // When hidden captions are shown, the entry stays in the collection, hidden.
            if (!_includeHidden)
              this.RemoveAt(count);
            else
              this[count].Status = 0;
            return (true);
          }
          return (false);
        }
      }
      return (false);
    }
  }
}
