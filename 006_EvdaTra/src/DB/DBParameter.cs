/*
 * Describes one SQL command parameter, which MSDBHelper turns into a SqlParameter. The optional
 * type, size and table type name are applied only when set, and OutValue is filled in after a
 * stored procedure runs.
 */
using System;

namespace EvdaTra.DB
{
    public class DBParameter
    {
        public string Field { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// tvp类型名
        /// </summary>
        public string TypeName { get; set; }
        public System.Data.SqlDbType? DbType { get; set; }
        public System.Data.ParameterDirection Action { get; set; }
        public int? Size { get; set; }
        public object OutValue { get; set; }
        public DBParameter()
        {

        }
        public DBParameter(string in_strField, object in_value, 
            System.Data.ParameterDirection in_iAction = System.Data.ParameterDirection.Input,
            System.Data.SqlDbType? in_DbType = null, string in_strTypeName = null, int? in_iSize = null)
        {
            DbType = in_DbType;
            Field = in_strField;
            Value = in_value;
            Action = in_iAction;
            TypeName = in_strTypeName;
            Size = in_iSize;
        }
    }
}
