/*
 * An image record loaded from the TimepointImages table: the inherited image fields plus the
 * image's own GUID and those of its patient and timepoint, all set from constructor arguments by
 * dbTimepointImages.Load.
 */
using System.Data.SqlClient;

namespace Imaging.SQL
{
    public class dbTimepointImage : TimepointImage
    {        
        private System.Guid _id;
        public System.Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }
        private System.Guid _patid;
        public System.Guid PatientGUID
        {
            get { return _patid; }
            set { _patid = value; }
        }
        private System.Guid _tpid;
        public System.Guid TimepointGUID
        {
            get { return _tpid; }
            set { _tpid = value; }
        }
        /// <summary>
        /// The arguments follow the query's column order; Load passes Guid.Empty and empty strings
        /// for NULL columns.
        /// </summary>
        public dbTimepointImage(System.Guid id, System.Guid patid, System.Guid tpid, string file, System.DateTime date, string keywords, string notes, string type)
        {
            ID = id;
            PatientGUID = patid;
            TimepointGUID = tpid;
            ImageFile = file;
            Date = date;
            Keywords = keywords;
            Notes = notes;
            ImageType = type;
        }

        
    }
}
