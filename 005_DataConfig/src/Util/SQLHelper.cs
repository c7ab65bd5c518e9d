/*
 * Wraps SQL Server access around one lazily created SqlConnection and SqlCommand per instance. A
 * helper is built either from server, user, password and database parts or from a ready connection
 * string, and the Connection getter uses whichever form was supplied. Each execution method opens
 * the shared connection, runs its SQL and closes it in a finally block, so calls on one instance
 * must not overlap. Failures in TestConnection and ExecuteSqlList are logged through Logger and
 * shown in a message box, while the other methods let SQL exceptions reach the caller.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Collections;

namespace ConfigGuide.Util
{
    public class SQLHelper
    {
        /// <summary>
        /// conn and cmd are created on first use by their getters; adp and ds are replaced by every
        /// Execute, Query and ExecuteScalar call, so they hold only the latest query.
        /// </summary>
        private SqlConnection conn;
        private SqlCommand cmd;
        private SqlDataAdapter adp;
        private DataSet ds;

        public string DataSource { get; }
        public string UserID { get; }
        public string Password { get; }
        public string Database { get; }
        public string ConnectionString { get; }
        /// <summary>
        /// Lock object that guards the lazy creation of conn and cmd.
        /// </summary>
        public object SyncObject { get; } = new object();

        public SqlConnection Connection
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the connection
                // exists, and the inner test stops two threads that both saw null from creating
                // two connections.
                if (conn == null)
                {
                    lock (SyncObject)
                    {
                        if (conn == null)
                        {
                            // The string constructor leaves the four parts null and the parts
                            // constructor leaves ConnectionString null, so this test picks
                            // whichever form the instance was built with.
                            if (string.IsNullOrEmpty(ConnectionString))
                            {
                                conn = new SqlConnection(BuildConnectionString(DataSource, UserID, Password, Database));
                            }
                            else
                            {
                                conn = new SqlConnection(ConnectionString);
                            }
                        }
                    }
                }
                return conn;
            }
        }
        public SqlCommand Command
        {
            get
            {
                if (cmd == null)
                {
                    lock (SyncObject)
                    {
                        if (cmd == null)
                        {
                            cmd = new SqlCommand();
                            // Reading Connection here also creates the connection if needed, so
                            // the command and all query methods share one SqlConnection.
                            cmd.Connection = Connection;
                        }
                    }
                }
                return cmd;
            }
        }

        public SQLHelper(string dataSource, string uid, string pwd, string database)
        {
            DataSource = dataSource;
            UserID = uid;
            Password = pwd;
            Database = database;
        }
        /// <summary>
        /// Sets only ConnectionString; DataSource, UserID, Password and Database stay null.
        /// </summary>
        public SQLHelper(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// 生成数据库连接
        /// </summary>
        public static string BuildConnectionString(string DataSource, string User, string PassWord, string DBName)
        {
            // Values are inserted as given: ("host","u","p","db") gives "Data Source=host;User
            // ID=u;Password=p;Initial Catalog=db;Persist Security Info=True".
            var conn = string.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Persist Security Info=True", DataSource, User, PassWord, DBName);
            return conn;
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        public bool TestConnection(bool showError = true)
        {
            try
            {
                // Opens only when the connection is not already open, since Open on an open
                // connection throws InvalidOperationException.
                if (ConnectionState.Open != Connection.State)
                {
                    Connection.Open();
                }
                return true;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only SqlException is caught here; exceptions of any other type pass to the
                // caller after the finally block runs.
                Logger.Error("数据库连接失败", ex);
                // Pass showError as false to probe silently; the failure is still logged.
                if (showError)
                {
                    MessageBox.Show("数据库连接失败！" + Environment.NewLine + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
            finally
            {
                // Together the two tests mean the connection is closed in every state except
                // Closed, so a probe never leaves it open.
                if (ConnectionState.Open == Connection.State || ConnectionState.Closed != Connection.State)
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// 执行Nonquery
        /// </summary>
        public void ExecuteNon(string sql)
        {
            // Open sits outside the try, so a failed Open skips the finally Close; the connection
            // must be closed on entry or Open throws.
            Connection.Open();
            try
            {
                // The command is already bound to the connection by its getter; only the text
                // changes between calls.
                Command.CommandText = sql;
                Command.ExecuteNonQuery();
            }
            finally
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// 执行DataSet
        /// </summary>
        public DataSet Execute(string sql)
        {
            Connection.Open();
            try
            {
                // Fill receives an already open connection, so it leaves it open and the finally
                // block closes it.
                adp = new SqlDataAdapter(sql, Connection);
                ds = new DataSet();
                adp.Fill(ds);
            }
            finally
            {
                Connection.Close();
            }
            // The DataSet holds one DataTable for each result set the SQL returns.
            return ds;
        }

        public DataTable Query(string sql)
        {
            Connection.Open();
            try
            {
                adp = new SqlDataAdapter(sql, Connection);
                ds = new DataSet();
                adp.Fill(ds);
            }
            finally
            {
                Connection.Close();
            }
            // Only the first result set is returned; SQL that produces no result set leaves Tables
            // empty, and this index throws.
            return ds.Tables[0];
        }

        /// <summary>
        /// 执行返回单一值对象
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            Connection.Open();
            try
            {
                adp = new SqlDataAdapter(sql, Connection);
                ds = new DataSet();
                adp.Fill(ds);
            }
            finally
            {
                Connection.Close();
            }
            // An empty first table yields null; otherwise the first column of the first row is
            // returned as stored, which is DBNull.Value for a SQL NULL.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            else return ds.Tables[0].Rows[0][0];
        }

        /// <summary>
        /// 执行返回单一值对象（返回类型安全）
        /// </summary>
        /// <param name="sql">SQL</param>
        /// <returns>执行结果</returns>
        public T ExecuteScalar<T>(string sql)
        {
            Connection.Open();
            try
            {
                adp = new SqlDataAdapter(sql, Connection);
                ds = new DataSet();
                adp.Fill(ds);
            }
            finally
            {
                Connection.Close();
            }
            // No rows gives default(T), for example 0 for int or null for string.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return default(T);
            }
            else
            {
                try
                {
                    // Convert.ChangeType converts the cell, so an int 42 with T as string becomes
                    // "42"; a DBNull cell with T as int throws InvalidCastException, which the
                    // catch turns into 0.
                    var value = (T)Convert.ChangeType(ds.Tables[0].Rows[0][0], typeof(T));
                    return value != null ? value : default(T);
                }
                catch (Exception)
                {
                    return default(T);
                }
            }
        }


        /// <summary>
        /// 批量执行SQL语句
        /// </summary>
        public bool ExecuteSqlList(ArrayList sqlList)
        {
            try
            {
                Connection.Open();
                // Statements run in list order on one open connection without a transaction, so
                // when one fails the earlier ones stay applied and the rest are skipped; each
                // element is cast to string.
                foreach (string query in sqlList)
                {
                    // Blank and whitespace-only entries are skipped rather than sent to the
                    // server.
                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        Command.CommandText = query;
                        Command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error("SQL命令执行失败", ex);
                MessageBox.Show("SQL命令执行失败！" + Environment.NewLine + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // Runs after both success and a caught failure, so the connection is closed before
                // the result is returned.
                Connection.Close();
            }
        }

    }
}
