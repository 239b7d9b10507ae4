/*
 * Loads employee display names from the Employees table into an in-memory string list, either for
 * every row or only for the row whose empID matches a given id. Only the fourth selected column,
 * empName, is kept, and a NULL name is stored as an empty string.
 */
using System.Data;

namespace Imaging.SQL 
{
  public class EmployeeList : SQLTable
  {
    private System.Collections.Generic.List<string> _employees;

    public System.Collections.Generic.List<string> Employees
    {
      get { return _employees; }
    }

    public EmployeeList()
    {
      _employees = new System.Collections.Generic.List<string>();
    }

    public EmployeeList(string employeeid)
    {
      _employees = new System.Collections.Generic.List<string>();
      this.Load(employeeid);
    }

    public bool Load(string employeeid)
    {
      _employees.Clear();

      string qry = "SELECT empID, empFirstName, empLastName, empName FROM Employees ";
      // An empty id adds no WHERE clause, so Load("") fills the list with every employee. The
      // method returns true even when the query gives no reader.
      if (employeeid.Length > 0)
        qry += " WHERE empID = " + sql.sqlString(employeeid);
      DataTableReader reader = sql.OpenRecordset(qry, false);
      if (reader != null && reader.HasRows)
      {
        while (reader.Read())
        {
          string name = reader.IsDBNull(3) ? "" : reader.GetString(3);

          _employees.Add(name);
        }
      }
      return (true);
    }
  }
}
