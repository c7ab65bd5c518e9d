/*
 * Runs SQL Server commands. A whole script, split on GO separators, runs inside a single
 * transaction together with an optional parameterized version update. Two single-statement helpers
 * open and close their own connection for scalar and non-query commands.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using CallaRa.SelfUpgrade;

namespace SellaTix.Upgrade.Utils
{
    public static class SqlHelper
    {
        /// <summary>
        /// Returns true after a commit, or false after a rollback, with the error logged rather
        /// than thrown. Opening the connection and beginning the transaction happen before the try,
        /// so failures there still reach the caller.
        /// </summary>
        public static bool ExecuteNonQueryTrans(string sql, string connString, string updateVersion, SqlParameter[] updateVersionParameters)
        {
            SqlConnection connection = new SqlConnection(connString);
            connection.Open();
            SqlTransaction sqlTransaction = connection.BeginTransaction();
            try
            {
                // Splits wherever CRLF, optional whitespace and the word "go" appear, in any case.
                // For example, "A\r\nGO\r\nB" splits into "A" and "\r\nB", and the second is
                // trimmed before it runs. A GO after a bare LF is not a separator.
                string[] sqls = Regex.Split(sql.Trim(), "\r\n\\s*go\\b", RegexOptions.IgnoreCase);
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                LogHelper.Instance.Info($"sql共【{sqls?.Count() ?? 0}】条");
                foreach (string s in sqls)
                {
                    // Blank pieces are skipped, such as the empty piece left after a trailing GO.
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        cmd.CommandText = s.Trim();
                        cmd.CommandType = CommandType.Text;
                        cmd.Transaction = sqlTransaction;
                        cmd.ExecuteNonQuery();
                    }
                }
                // The version update runs last on the same transaction, so the script and the
                // version change commit or roll back together. Its parameters are added only at
                // this point, so the script statements run without any parameters.
                if (!string.IsNullOrWhiteSpace(updateVersion))
                {
                    cmd.Parameters.AddRange(updateVersionParameters);
                    cmd.CommandText = updateVersion.Trim();
                    cmd.CommandType = CommandType.Text;
                    cmd.Transaction = sqlTransaction;
                    cmd.ExecuteNonQuery();
                }
                sqlTransaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                sqlTransaction.Rollback();
                LogHelper.Instance.Error(ex);
                return false;
            }
            finally
            {
                // A failure while closing is ignored, so the true or false result already chosen
                // is still returned.
                try { connection.Close(); } catch { }
            }
        }

        /// <summary>
        /// Returns the first column of the first row. The connection is closed whether or not the
        /// command throws, and errors propagate to the caller.
        /// </summary>
        public static object ExecuteScalar(string sql, string connString)
        {
            SqlConnection sqlConnection = new SqlConnection(connString);
            try
            {
                SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection);
                sqlConnection.Open();
                return sqlCommand.ExecuteScalar();
            }
            finally
            {
                sqlConnection.Close();
            }
        }
        /// <summary>
        /// Returns the affected row count, using the supplied parameters. Errors propagate, and the
        /// finally block still closes the connection.
        /// </summary>
        public static int ExecuteNonQuery(string sql, string connString, SqlParameter[] values)
        {
            SqlConnection sqlConnection = new SqlConnection(connString);
            try
            {
                SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection);
                sqlCommand.Parameters.AddRange(values);
                sqlConnection.Open();
                return sqlCommand.ExecuteNonQuery();
            }
            finally
            {
                sqlConnection.Close();
            }
        }
    }
}
