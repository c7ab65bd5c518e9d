/*
 * Holds static hooks shared by the whole application for SQL logging: a filter that decides per
 * statement whether it is logged, and an optional SQL executor. Either hook can be set through its
 * property, which accepts null, or through its Register method, which rejects null.
 * CanWrittenSqlLog asks the filter and allows logging when no filter is set. WriteLogItemToFile
 * turns a LogItem's public fields into text for the error log. LogMySqlConnection keeps the latest
 * command seen for each connection driver object in a synchronized table.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Collections;
using System.Reflection;

namespace Galbenia.Web.Common
{
    public static class SqlLogManager
    {
        /// <summary>
        /// One value for all callers; the last assignment through the property or RegisterLogFilter
        /// wins.
        /// </summary>
        private static ISqlLogFilter _sqlLogFilter;
        /// <summary>
        /// Unlike RegisterLogFilter, the setter accepts null, and a null filter makes
        /// CanWrittenSqlLog allow every statement.
        /// </summary>
        public static ISqlLogFilter FilterProvider
        {
            get
            {
                return _sqlLogFilter;
            }
            set
            {
                _sqlLogFilter = value;
            }
        }

        private static ISqlExecute _sqlExecute;
        public static ISqlExecute SqlExecuteProvider
        {
            get { return _sqlExecute; }
            set { _sqlExecute = value; }
        }

        /// <summary>
        /// Throws on null, so this method can replace the filter but never clear it.
        /// </summary>
        public static void RegisterLogFilter(ISqlLogFilter filter)
        {
            if (filter == null)
            {
                throw new Exception("注册LogFilter过滤器不能为null");
            }
            _sqlLogFilter = filter;
        }

        /// <summary>
        /// Once a non-null executor is registered, HasSqlExecute returns true and GetSqlExecute
        /// returns it.
        /// </summary>
        public static void RegisterSqlExecute(ISqlExecute filter)
        {
            if (filter == null)
            {
                throw new Exception("注册SqlExecute过滤器不能为null");
            }
            _sqlExecute = filter;
        }

        /// <summary>
        /// 将LogItem输出到日志文件
        /// </summary>
        /// <param name="info"></param>
        /// <param name="item"></param>
        internal static void WriteLogItemToFile(string info, LogItem item)
        {
            // The first line is the info text with newlines turned into spaces, then one "[Name]
            // value" line per field; for example info "a\nb" and a field Sql = "select 1" give "a
            // b" and then "[Sql] select 1".
            var sb = new StringBuilder();
            sb.Append(info.Replace('\n', ' ')).AppendLine();
            BindingFlags flag = BindingFlags.Instance | BindingFlags.Public;
            FieldInfo[] infos = item.GetType().GetFields(flag);
            foreach (var inf in infos)
            {
                // Fields that fail the IsPrimitiveType check are left out of the output.
                if (Galbenia.Common.ReflectionUtils.IsPrimitiveType(inf.FieldType))
                {
                    var name = inf.Name;
                    var valueObject = inf.GetValue(item);
                    // The ConnectionString field is never written, and null values are skipped.
                    if (name != "ConnectionString" && valueObject != null)
                    {
                        // Strings are written only when non-empty; values of other types are
                        // appended through their ToString form.
                        if (valueObject.GetType() != typeof(string) || !string.IsNullOrEmpty((string)valueObject))
                        {
                            sb.Append('[').Append(name).Append("] ").Append(valueObject).AppendLine();
                        }
                    }
                }
            }

            // Every item is written at error level, whatever it contains.
            Galbenia.Logging.Log.ErrorText(sb.ToString());
        }

        /// <summary>
        /// 是否允许过滤并记录日志
        /// 
        /// <remarks>
        /// true-如果当前FilterProvider为null或sql为空,否则由FilterProvider判断
        /// </remarks>
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="server"></param>
        /// <returns></returns>
        internal static bool CanWrittenSqlLog(string sql, string server)
        {
            // Empty or null SQL returns true without calling the filter, so for example sql "" is
            // always logged.
            if (FilterProvider == null || string.IsNullOrEmpty(sql))//允许默认记录
            {
                return true;
            }
            return FilterProvider.Filter(new SqlLogFilterItem(sql, server));
        }

        /// <summary>
        /// 是否在写日志之前，SqlExecuteProvider是否要执行Sql（读取）
        /// </summary>
        /// <returns></returns>
        internal static bool HasSqlExecute()
        {
            if (_sqlExecute != null)
            {
                return true;
            }
            return false;
        }

        internal static ISqlExecute GetSqlExecute()
        {
            return _sqlExecute;
        }

        static readonly Hashtable mysqlConnectionInfos = Hashtable.Synchronized(new Hashtable());

        internal static Hashtable MysqlConnectionInfos
        {
            get
            {
                return mysqlConnectionInfos;
            }
        }

        internal static void LogMySqlConnection(DbConnection connection, DateTime accessTime, string commandText, string paramsText)
        {
            try
            {
                // Reads the field named "driver" from the connection's runtime type through
                // reflection, whether it is public or not.
                object driverObject = connection.GetType().InvokeMember(
                "driver",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.GetField,
                null, connection, null);
                if (driverObject != null)
                {
                    // Keyed by the driver's hash code, so a later call for the same driver
                    // overwrites the earlier entry.
                    MysqlConnectionInfos[driverObject.GetHashCode()] = new MysqlConnectionInfo()
                        {
                            AccessTime = accessTime,
                            CommandText = commandText,
                            ParamsText = paramsText
                        };
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a connection type without that field, is logged as fatal
                // and not rethrown, so the caller's command goes on.
                Galbenia.Logging.Log.Fatal("LogMySqlConnection失败", ex);
            }
        }
    }

    /// <summary>
    /// The last access time, command text and parameter text recorded for one driver.
    /// </summary>
    internal sealed class MysqlConnectionInfo
    {
        public DateTime AccessTime;
        public string CommandText;
        public string ParamsText;
    }
}
