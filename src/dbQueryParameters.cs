using System.Collections.Generic;
using System.Data;

namespace Imaging.SQL
{
    /// <summary>
    /// One named, typed value for a parameterised query; a null Value is sent as NULL.
    /// </summary>
    public class dbQueryParameter
    {
        public string Parameter { get; set; }
        public SqlDbType Type { get; set; }
        public object Value { get; set; }

        public dbQueryParameter(string parameter, SqlDbType type, object value)
        {
            Parameter = parameter;
            Type = type;
            Value = value ?? System.DBNull.Value;
        }
    }

    /// <summary>
    /// The parameters dbConnection adds to a command, in the order they were added.
    /// </summary>
    public class dbQueryParameters : List<dbQueryParameter>
    {
        public void Add(string parameter, SqlDbType type, object value)
        {
            Add(new dbQueryParameter(parameter, type, value));
        }

        /// <summary>
        /// A GUID given as text; an empty one is sent as NULL.
        /// </summary>
        public void AddGuid(string parameter, string guid)
        {
            Add(parameter, SqlDbType.UniqueIdentifier, string.IsNullOrEmpty(guid) ? (object)null : new System.Guid(guid));
        }
    }
}
