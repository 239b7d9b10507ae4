/*
 * Image list for a timepoint stored in SQL Server. Load replaces the contents with rows from
 * TimepointImages selected by a clause the caller supplies, and GetImage finds an image by its
 * type code.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace Imaging.SQL
{
    public class dbTimepointImages:TimepointImages
    {
        /// <summary>
        /// Each list has its own dbConnection, but the query cache behind it is shared by all
        /// instances.
        /// </summary>
        private dbConnection sql;
        
        public dbTimepointImages()
        {
            sql = new dbConnection();
        }
        public override TimepointImage GetImage(string typeView)
        {
            foreach (dbTimepointImage ti in this)
                if (ti.ImageType == typeView)
                    return ti;

            return null;
        }

        /// <summary>
        /// Type and view are joined as text, so type 2, view 10 and type 21, view 0 both look for
        /// "210".
        /// </summary>
        public override TimepointImage GetImage(int type, int view)
        {
            string tv = type.ToString() + view.ToString();
            foreach (dbTimepointImage ti in this)
                if (ti.ImageType == tv)
                    return ti;

            return null;
        }

        /// <summary>
        /// where is appended verbatim after the table name, so it must include its own WHERE
        /// keyword, and an empty string loads every row. Rows are sorted by tpiImageType as an
        /// integer, so "2" comes before "10", and a non-numeric type makes the query fail and
        /// leaves the list empty.
        /// </summary>
        public override void Load(string where)
        {            
            base.Clear();
            string sql_query = "SELECT tpiID, patID, tpID, tpiImageFile, tpiImageDate, tpiKeywords, tpiNotes, tpiImageType FROM TimepointImages ";
            sql_query += where;
            sql_query += " ORDER BY CAST(tpiImageType AS INT)";
            // An uncached read, so each Load goes to the server; the result still replaces the
            // cache entry for this SQL text.
            DataTableReader records = sql.OpenRecordset(sql_query, false);
                        
            
            if ((records != null) && records.HasRows)
            {
                while (records.Read())
                {
                    // tpiID is read directly; for the other columns, NULL becomes Guid.Empty, an
                    // empty string, or the current time for the date.
                    System.Guid id = records.GetGuid(0);
                    System.Guid patid = (records.IsDBNull(1)) ? System.Guid.Empty : records.GetGuid(1);
                    System.Guid tpid = (records.IsDBNull(2)) ? System.Guid.Empty : records.GetGuid(2);
                    string file = (records.IsDBNull(3)) ? "" : records.GetString(3);
                    System.DateTime date = (records.IsDBNull(4)) ? System.DateTime.Now : records.GetDateTime(4);
                    string keys = (records.IsDBNull(5)) ? "" : records.GetString(5);
                    string notes = (records.IsDBNull(6)) ? "" : records.GetString(6);
                    string type = (records.IsDBNull(7)) ? "" : records.GetString(7);
                    dbTimepointImage ti = new dbTimepointImage(id, patid, tpid, file, date, keys, notes, type);
                    base.Add(ti);
                }
            }
            

        }
    }
}
