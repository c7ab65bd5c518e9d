using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using System.Web;
using Galbenia.Web.Common;
using MySql.Data.MySqlClient;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Runs SQL on one MySQL connection, with the parameters added before the
    /// call (@name in the SQL), and turns tables into what the client gets.
    /// </summary>
    public partial class DbHelper : IDisposable
    {
        /// <summary>Rows as the grid's client takes them: the field names once, then each row's values.</summary>
        public sealed class _ScriptDbItemList
        {
            public string[] fields;
            public List<object[]> rows = new List<object[]>();
        }

        /// <summary>The charset part a MySQL connection string gets: the appSetting "DbHelper.ConnectionCharset" (e.g. "CharSet=utf8mb4").</summary>
        private static readonly string connectionCharset = Galbenia.Configuration.AppSettings.GetString("DbHelper.ConnectionCharset");

        private readonly MySqlConnection connection;
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

        public DbHelper(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionCharset))
            {
                connectionString = connectionString.TrimEnd(';') + ";" + connectionCharset;
            }
            connection = new MySqlConnection(connectionString);
        }

        /// <summary>A parameter of the next command; null is sent as DBNull.</summary>
        public void AddParameter(string name, object value)
        {
            parameters.Add(new KeyValuePair<string, object>(name, value ?? DBNull.Value));
        }

        public DataTable ExecuteSQL(string sql)
        {
            return ExecuteSQL(sql, (IDictionary<string, object>)null);
        }

        public DataTable ExecuteSQL(string sql, IDictionary<string, object> paramValues)
        {
            using (DbCommand command = CreateCommand(sql, paramValues))
            {
                return Execute(command, delegate
                {
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        DataTable table = new DataTable();
                        table.Load(reader);
                        return table;
                    }
                });
            }
        }

        public int ExecuteNonQuerySQL(string sql)
        {
            using (DbCommand command = CreateCommand(sql, null))
            {
                return Execute(command, command.ExecuteNonQuery);
            }
        }

        /// <summary>
        /// Runs the command between SqlLogManager's hooks: the registered ISqlExecute checks it before
        /// and hears of it after, the connection's last command is noted, and a failure is
        /// written to the request's log when the log filter lets it.
        /// </summary>
        private T Execute<T>(DbCommand command, Func<T> run)
        {
            ISqlExecute sqlExecute = SqlLogManager.GetSqlExecute();
            SqlExecuteItem item = sqlExecute != null ? new SqlExecuteItem(command.CommandText, connection) : null;
            if (item != null)
            {
                sqlExecute.Check(item);
            }
            StringBuilder paramsText = new StringBuilder();
            foreach (DbParameter parameter in command.Parameters)
            {
                paramsText.Append(parameter.ParameterName).Append('=').Append(parameter.Value).Append(';');
            }
            SqlLogManager.LogMySqlConnection(connection, DateTime.Now, command.CommandText, paramsText.ToString());
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                T result = run();
                if (item != null) item.Status = true;
                return result;
            }
            catch (Exception e)
            {
                if (item != null) item.Exception = e;
                LogItem logItem = LogQueue.GetLogItem(HttpContext.Current);
                if (logItem != null && SqlLogManager.CanWrittenSqlLog(command.CommandText, connection.DataSource))
                {
                    SqlLogManager.WriteLogItemToFile("SQL 执行失败：" + e.Message + "\n" + command.CommandText, logItem);
                }
                throw;
            }
            finally
            {
                if (item != null)
                {
                    item.ElapsedMilliseconds = watch.ElapsedMilliseconds;
                    sqlExecute.After(item);
                }
            }
        }

        private DbCommand CreateCommand(string sql, IDictionary<string, object> paramValues)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (paramValues != null)
            {
                foreach (KeyValuePair<string, object> pair in paramValues)
                {
                    AddParameter(pair.Key, pair.Value);
                }
            }
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = pair.Key.StartsWith("@") ? pair.Key : "@" + pair.Key;
                parameter.Value = pair.Value;
                command.Parameters.Add(parameter);
            }
            parameters.Clear();
            return command;
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        /// <summary>Rows first.. of the table's view (its sort and filter); a negative count takes the rest.</summary>
        public static _ScriptDbItemList DataTableToItemList(DataTable table, int first, int count)
        {
            _ScriptDbItemList list = new _ScriptDbItemList();
            list.fields = new string[table.Columns.Count];
            for (int i = 0; i < table.Columns.Count; i++)
            {
                list.fields[i] = table.Columns[i].ColumnName;
            }
            DataView view = table.DefaultView;
            int end = count < 0 ? view.Count : Math.Min(view.Count, first + count);
            for (int i = Math.Max(first, 0); i < end; i++)
            {
                object[] values = view[i].Row.ItemArray;
                for (int j = 0; j < values.Length; j++)
                {
                    if (values[j] is DBNull) values[j] = null;
                }
                list.rows.Add(values);
            }
            return list;
        }

        /// <summary>Rows first.. of the table's view as name/value records.</summary>
        public static IList<IHashObject> DataTableToObjectList(DataTable table, int first, int count)
        {
            List<IHashObject> list = new List<IHashObject>();
            DataView view = table.DefaultView;
            int end = count < 0 ? view.Count : Math.Min(view.Count, first + count);
            for (int i = Math.Max(first, 0); i < end; i++)
            {
                list.Add(DataRowToObject(view[i].Row));
            }
            return list;
        }

        public static IHashObject DataRowToObject(DataRow row)
        {
            HashObject item = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
            {
                object value = row[column];
                item[column.ColumnName] = value is DBNull ? null : value;
            }
            return item;
        }

        /// <summary>The first row as a record, or null for an empty table.</summary>
        public static IHashObject DataTableFirstRowToObject(DataTable table)
        {
            return table.Rows.Count > 0 ? DataRowToObject(table.Rows[0]) : null;
        }

        /// <summary>Index in the table's view of the first row whose key field equals the value, or -1.</summary>
        public static int IndexOfRow(DataTable table, string keyField, IComparable keyValue)
        {
            DataView view = table.DefaultView;
            for (int i = 0; i < view.Count; i++)
            {
                object value = view[i][keyField];
                if (!(value is DBNull) && keyValue.CompareTo(Convert.ChangeType(value, keyValue.GetType())) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
