/*
 * Assembles INSERT and UPDATE statement text from a table name and field names, writing each value
 * as a parameter named after its field. Both builders throw InvalidOperationException when the
 * statement would have nothing to insert, update or match on.
 */
using System;
using System.Linq;
using System.Text;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// Builds the parameterised INSERT/UPDATE text; each value is a parameter named "@" + field.
    /// </summary>
    internal static class SqlHelper
    {
        public static string BuildInsertSql(string tableName, string[] fieldNames)
        {
            if (fieldNames == null || fieldNames.Length == 0)
            {
                throw new InvalidOperationException(string.Format("表 {0} 没有要插入的字段", tableName));
            }
            var sql = new StringBuilder();
            sql.Append("INSERT INTO ").Append(tableName).Append(" (");
            sql.Append(string.Join(",", fieldNames));
            sql.Append(") VALUES (");
            // For fields a and b this produces INSERT INTO T (a,b) VALUES (@a,@b).
            sql.Append(string.Join(",", fieldNames.Select(f => "@" + f)));
            sql.Append(")");
            return sql.ToString();
        }

        public static string BuildUpdateSql(string tableName, string[] keyFieldNames, string[] fieldNames)
        {
            if (keyFieldNames == null || keyFieldNames.Length == 0)
            {
                throw new InvalidOperationException(string.Format("表 {0} 的更新没有关键字段", tableName));
            }
            // Key fields are dropped from SET, and repeated names collapse with case ignored,
            // keeping the first spelling.
            var setFields = fieldNames
                .Where(f => !keyFieldNames.Contains(f, StringComparer.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
            // This throws when every field is a key field or the field list is empty.
            if (setFields.Length == 0)
            {
                throw new InvalidOperationException(string.Format("表 {0} 没有要更新的字段", tableName));
            }
            var sql = new StringBuilder();
            sql.Append("UPDATE ").Append(tableName).Append(" SET ");
            sql.Append(string.Join(",", setFields.Select(f => f + "=@" + f)));
            sql.Append(" WHERE ");
            // With key a and fields a,b the result is UPDATE T SET b=@b WHERE a=@a; several keys
            // are joined with AND.
            sql.Append(string.Join(" AND ", keyFieldNames.Select(f => f + "=@" + f)));
            return sql.ToString();
        }
    }
}
