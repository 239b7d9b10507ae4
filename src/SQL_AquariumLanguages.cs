/*
 * Maps rows of the AquariumLanguages table to Language objects following the same list, row and
 * observable collection pattern used for captions. A language name is stored per locale: a base
 * langName column plus one langName<n> column for each value in DolphinSettings.localeCultures.
 * DolphinSettings.GetLocaleColumnID() picks the column that inserts, updates and duplicate checks
 * work on. A language flagged as default cannot be soft-deleted, and each new language gets a
 * three-digit key counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Media;

namespace Imaging.SQL
{
  public class AquariumLanguageList : SQLTable
  {
    private List<Language> _languages;

    public List<Language> Languages
    {
      get { return _languages; }
    }

    public AquariumLanguageList()
    {
      _languages = new List<Language>();
    }

    public AquariumLanguageList(string where, string orderby)
    {
      _languages = new List<Language>();
      this.Load(where, orderby);
    }

    /// <summary>
    /// hasPrev records whether WHERE has already been written, so the second condition joins with
    /// AND. For example, false and false give "... WHERE langDefault &lt;&gt; 1 AND langStatus =
    /// 1".
    /// </summary>
    public int GetLanguageCount(bool includeDefault, bool includeHidden)
    {
      bool hasPrev = false;

      string qry = "SELECT COUNT(*) FROM AquariumLanguages";
      if (includeDefault == false)
      {
        qry += " WHERE langDefault <> 1";
        hasPrev = true;
      }
      if (includeHidden == false)
      {
        if (!hasPrev)
          qry += " WHERE langStatus = 1";
        else
          qry += " AND langStatus = 1";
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

    public bool Load(string where, string orderby)
    {
      _languages.Clear();

      string qry = "SELECT langID, langName, langKey, langDefault, langStatus";
      // One langName<n> column is added per locale value, starting at ordinal 5. The fallback loop
      // below reads them by position, so it relies on this same enumeration order.
      foreach (int colid in DolphinSettings.localeCultures.Values)
        qry += ", langName" + colid.ToString();
      qry += " FROM AquariumLanguages ";
      if (where.Length > 0)
        qry += " " + where;

      if (orderby.Length > 0)
        qry += " " + orderby;
      else
        qry += " ORDER BY langKey";

      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        while (reader.Read())
        {
          string name = reader.IsDBNull(1) ? "" : reader.GetString(1);
          // When the base langName is NULL or empty, the first non-empty locale column in
          // selection order is used. If all of them are empty, the name stays "".
          if (name.Length == 0)
          {
            for (int i = 0; i < DolphinSettings.localeCultures.Count; i++)
            {
              name = reader.IsDBNull(i + 5) ? "" : reader.GetString(i + 5);
              if (name.Length > 0)
                break;
            }
          }

          string key = reader.IsDBNull(2) ? "" : reader.GetString(2);
          // A non-zero langDefault byte means default, and NULL means not default. A NULL status
          // counts as 1.
          bool isdefault = reader.IsDBNull(3) ? false : (reader.GetByte(3) != 0) ? true : false;
          int status = reader.IsDBNull(4) ? 1 : reader.GetByte(4);

          Language lang = new Language(reader.GetGuid(0).ToString(), name, key, isdefault, status);
          _languages.Add(lang);
        }
      }
      return (true);
    }

    /// <summary>
    /// The duplicate check looks only at the current locale's name column. A match makes the method
    /// return false, after reactivating the match if its status is 0.
    /// </summary>
    public bool Insert(Language lang)
    {
      if (lang.Name == "")
        return (false);

      // check for a record that matches
      string qry = "SELECT langID, langStatus FROM AquariumLanguages WHERE langName" +
                   DolphinSettings.GetLocaleColumnID() + " = " + sql.sqlString(lang.Name);
      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader == null || reader.HasRows)
      {
        if (reader != null && reader.Read())
          lang.ID = reader.GetGuid(0).ToString();

        int status = reader == null ? 1 : reader.IsDBNull(1) ? 0 : reader.GetByte(1);

        // existing but deleted, so reactivate this one
        if (status == 0)
        {
          qry = "UPDATE AquariumLanguages SET langStatus = 1 WHERE langID = " + sql.sqlGUID(lang.ID);
          sql.ExecuteCommand(qry);
        }

        return (false);
      }

      // check count of non null keys
      int keyCount = 0;
      // The key is the count of rows with a non-empty key, including inactive ones, formatted to
      // at least three digits: 7 gives "007" and 1234 gives "1234".
      qry = "SELECT COUNT(*) FROM AquariumLanguages WHERE langKey IS NOT NULL AND langKey <> ''";
      reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        if (reader.Read())
          keyCount = reader.GetInt32(0);
      }
      lang.Key = keyCount.ToString("000");

      string languageid = Guid.NewGuid().ToString();

      // The name is written only into the current locale's column, and the base langName is left
      // unset.
      qry = "INSERT INTO AquariumLanguages (langID, langName" + DolphinSettings.GetLocaleColumnID() + ", langKey, langDefault, langStatus) ";
      qry += "VALUES (" + sql.sqlGUID(languageid) + ", N" + sql.sqlString(lang.Name) + ", " + sql.sqlString(lang.Key) + ", " + (lang.IsDefault ? "1" : "0") + ", " + lang.Status.ToString() + ")";

      if (sql.ExecuteCommand(qry) > 0)
      {
        lang.ID = languageid;
        _languages.Add(lang);
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Fails when the lookup gives no reader or when another langID already uses the same name in
    /// the current locale column. The WHERE clause uses the cached entry's ID, while the duplicate
    /// check uses lang.ID.
    /// </summary>
    public bool Update(int index, Language lang)
    {
      if (index >= _languages.Count || lang.ID == "")
        return (false);

      // check for a record that matches
      string qry = "SELECT langID, langStatus FROM AquariumLanguages WHERE langName" +
                   DolphinSettings.GetLocaleColumnID() + " = " + sql.sqlString(lang.Name) + " AND langID <> " + sql.sqlGUID(lang.ID);

      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader == null || reader.HasRows)
      {
        return (false);
      }

      // get the original name for this id
      string origName = "";
      // Reads the cached entry's current-locale name. If that name is empty, EmptyLocaleNames sets
      // the base and every locale name column of the row to NULL before the new name is written.
      qry = "SELECT langName" + DolphinSettings.GetLocaleColumnID() + " FROM AquariumLanguages WHERE langID = " + sql.sqlGUID(_languages[index].ID);
      reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        while (reader.Read())
          origName = reader.IsDBNull(0) ? "" : reader.GetString(0);
      }
      if (origName == "")
        EmptyLocaleNames(_languages[index].ID);

      // Only the locale name and langDefault are written. Key and Status are copied into the cache
      // without any database write.
      qry = "UPDATE AquariumLanguages SET langName" + DolphinSettings.GetLocaleColumnID() + " = N" + sql.sqlString(lang.Name) + ", langDefault = " + (lang.IsDefault ? "1" : "0");
      qry += " WHERE langID = " + sql.sqlGUID(_languages[index].ID);

      if (sql.ExecuteCommand(qry) > 0)
      {
        _languages[index].Name = lang.Name;
        _languages[index].Key = lang.Key;
        _languages[index].IsDefault = lang.IsDefault;
        _languages[index].Status = lang.Status;
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Changes only the default flag, in both the database and the cache.
    /// </summary>
    public bool UpdateDefault(int index, Language lang)
    {
      if (index >= _languages.Count || lang.ID == "")
        return (false);

      string qry;
       
      qry = "UPDATE AquariumLanguages SET langDefault = " + (lang.IsDefault ? "1" : "0");
      qry += " WHERE langID = " + sql.sqlGUID(_languages[index].ID);

      if (sql.ExecuteCommand(qry) > 0)
      {
        _languages[index].IsDefault = lang.IsDefault;
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// Sets langName and every langName&lt;n&gt; column to NULL for the given id. It returns
    /// whether any row was affected.
    /// </summary>
    private bool EmptyLocaleNames(string id)
    {
      string qry = "UPDATE AquariumLanguages SET langName = NULL";
      foreach (int colid in DolphinSettings.localeCultures.Values)
        qry += ", langName" + colid.ToString() + " = NULL";
      qry += " WHERE langID = " + sql.sqlGUID(id);

      return sql.ExecuteCommand(qry) > 0;
    }

    /// <summary>
    /// Refuses the default language, then soft-deletes the row and removes it from the cached list.
    /// </summary>
    public bool Delete(int index)
    {
      if (index >= _languages.Count || _languages[index].IsDefault == true)
        return (false);

      string qry = "UPDATE AquariumLanguages SET langStatus = 0 WHERE langID = " +
                   sql.sqlGUID(_languages[index].ID);

      if (sql.ExecuteCommand(qry) > 0)
      {
        _languages.RemoveAt(index);
        return (true);
      }
      return (false);
    }

    /// <summary>
    /// The default guard runs in T-SQL. When the id matches no row or langDefault is NULL, the
    /// comparison is not true, so no update runs.
    /// </summary>
    public bool Delete(string id)
    {
      string qry = "IF (SELECT langDefault FROM AquariumLanguages WHERE langID = " +
                   sql.sqlString(id) + ") <> 1\n";
      qry += "BEGIN\nUPDATE AquariumLanguages SET langStatus = 0 WHERE langID = " +
             sql.sqlGUID(id) + "\nEND\n";

      return sql.ExecuteCommand(qry) > 0;
    }
  }

  /// <summary>
  /// One language row. Foreground, Visible and Boldness turn Status and IsDefault into display
  /// values for WPF binding.
  /// </summary>
  [Serializable()]
  public class Language : SQLRow
  {
    private string _id;
    private string _name;
    private string _key;
    private bool _default;
    private int _status;
    private bool _forceVisible;

    public Language()
    {
      _forceVisible = false;
    }

    public Language(string id, string name, string key, bool isdefault, int status)
    {
      ID = id;
      Name = name;
      Key = key;
      IsDefault = isdefault;
      Status = status;
      _forceVisible = false;
    }

    public Language(Language langcopy)
    {
      ID = langcopy.ID;
      Name = langcopy.Name;
      Key = langcopy.Key;
      IsDefault = langcopy.IsDefault;
      Status = langcopy.Status;
      _forceVisible = false;
    }

    /// <summary>
    /// AquariumLanguageList.Load adds no status filter, so unlike Caption.Load this also finds
    /// soft-deleted languages.
    /// </summary>
    public bool Load(string id)
    {
      AquariumLanguageList alist = new AquariumLanguageList("WHERE langID = " + sql.sqlGUID(id), "");

      if (alist.Languages.Count == 1)
      {
        ID = alist.Languages[0].ID;
        Name = alist.Languages[0].Name;
        Key = alist.Languages[0].Key;
        IsDefault = alist.Languages[0].IsDefault;
        Status = alist.Languages[0].Status;
        return (true);
      }
      return (false);
    }

    // save our version to the database
    public bool SaveToDB()
    {
      // Writes the name and default flag through Update(0, this), which can fail on a duplicate
      // name in the current locale.
      AquariumLanguageList alist = new AquariumLanguageList("WHERE langID = " + sql.sqlGUID(_id), "");

      return (alist.Languages.Count == 1 && alist.Update(0, this));
    }

    // save our version to the database
    public bool SaveDefaultToDB()
    {
      // Writes only the default flag, through UpdateDefault.
      AquariumLanguageList alist = new AquariumLanguageList("WHERE langID = " + sql.sqlGUID(_id), "");

      return (alist.Languages.Count == 1 && alist.UpdateDefault(0, this));
    }

    public bool AddToDB()
    {
      // Insert assigns ID and Key on success and returns false when the name already exists in the
      // current locale.
      AquariumLanguageList alist = new AquariumLanguageList();
      return (alist.Insert(this));
    }

    public bool RemoveFromDB()
    {
      // A default language is never soft-deleted here, matching the guards in
      // AquariumLanguageList.Delete.
      if (ID != "" && IsDefault == false)
      {
        string qry = "UPDATE AquariumLanguages SET langStatus = 0 WHERE langID = " + sql.sqlGUID(ID);
        if (sql.ExecuteCommand(qry) > 0)
        {
          Status = 0;
          return (true);
        }
      }
      return (false);
    }

    public bool Reactivate()
    {
      // Runs only for a language whose Status is not already 1.
      if (ID != "" && Status != 1)
      {
        string qry = "UPDATE AquariumLanguages SET langStatus = 1 WHERE langID = " + sql.sqlGUID(ID);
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

    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public string Key
    {
      get { return _key; }
      set { _key = value; }
    }

    public bool IsDefault
    {
      get { return (_default); }
      set { _default = value; }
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
    /// Soft-deleted languages are drawn in aquamarine, the rest in black.
    /// </summary>
    public Brush Foreground
    {
      get
      {
        if (_status == 0)
          return Brushes.Aquamarine;
        else
          return Brushes.Black;
      }
    }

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

    /// <summary>
    /// The default language is shown in bold.
    /// </summary>
    public FontWeight Boldness
    {
      get
      {
        if ( _default )
          return FontWeights.Bold;
        else
          return FontWeights.Normal;
      }
    }
  }

  /// <summary>
  /// Observable list of all languages for UI binding, with hidden ones included unless turned off.
  /// </summary>
  public class Languages : ObservableCollection<Language>
  {
    public Language this[string Name]
    {
      get
      {
        foreach (Language lang in this)
        {
          if (lang.Name == Name)
            return (lang);
        }
        return null;
      }
    }

    /// <summary>
    /// Defaults to true. Load stores it, and RemoveLanguage checks it.
    /// </summary>
    private bool _includeHidden = true;

    public Languages()
    {
      Load(_includeHidden);
    }

    public Languages(bool includeHidden)
    {
      _includeHidden = includeHidden;
      Load(_includeHidden);
    }

    /// <summary>
    /// Counts only active languages that are not the default.
    /// </summary>
    public static bool AreLanguagesPresent()
    {
      AquariumLanguageList alist = new AquariumLanguageList();
      return (alist.GetLanguageCount(false, false) > 0);
    }

    public bool Load(bool includeHidden)
    {
      this.Clear();
      _includeHidden = includeHidden;

      AquariumLanguageList alist = new AquariumLanguageList();
      // Hidden rows are filtered by the where text passed to Load, and the empty orderby sorts by
      // langKey.
      if (includeHidden)
        alist.Load("", "");
      else
        alist.Load("WHERE langStatus = 1", "");

      for (int i = 0; i < alist.Languages.Count; i++)
      {
        this.Add(alist.Languages[i]);
      }
      return (true);
    }
    /// <summary>
    /// An existing case-insensitive match is reactivated if inactive, returning true, and otherwise
    /// returns false. A new language is appended at the end of the collection, with the ID and Key
    /// set by Insert, and no reload follows.
    /// </summary>
    public bool AddLanguage(string name)
    {
      int count;

      // check what's already here
      for (count = 0; count < this.Count; count++)
      {
        if (this[count].Name.ToLower() == name.ToLower() )
        {
          if ( this[count].Status != 1 && this[count].Reactivate() )
            return (true);

          return (false);
        }
      }

      Language lang = new Language("", name, "", false, 1);
      AquariumLanguageList alist = new AquariumLanguageList();

      if (alist.Insert(lang))
      {
        this.Add(lang);
        return (true);
      }
      return (false);
    }

    public bool RemoveLanguage(string name)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i].Name.ToLower() == name.ToLower())
        {
          AquariumLanguageList alist = new AquariumLanguageList();
          // Delete(id) leaves the default language active through its T-SQL guard.
          if ( alist.Delete(this[i].ID) )
          {
            // When hidden entries are shown, the entry stays in the collection, hidden.
            if ( !_includeHidden )
              this.RemoveAt(i);
            else
              this[i].Status = 0;
            return (true);
          }
          return (false);
        }
      }
      return (false);
    }
  }
}
