/*
 * Runs SQL text and stored procedures against one SQL Server database through a connection owned
 * by each instance, and every command gets its parameters from InitCmdParam. Outside a
 * transaction, each call opens the connection as needed and closes it when done. After
 * BeginTransaction the connection stays open, and every command joins the transaction until Commit
 * or Rollback clears it and closes the connection. Because the connection and transaction are
 * instance fields, one instance must not run commands from two threads at once.
 */
using CommunicationLib.Entitys;
using EvdaTra.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace EvdaTra.DB
{
    public class MSDBHelper : IDBHelper, IDisposable
    {
        private SqlConnection m_sqlConnection = null;
        private SqlTransaction m_sqlTransaction = null;
        private DBInstanceEntity m_stDBInstance = null;
        public MSDBHelper(DBInstanceEntity in_stDBInstance)
        {
            m_stDBInstance = in_stDBInstance;
            // Uses SQL Server login authentication built from the instance's IP, DB, User and PWD.
            // The connection starts closed and is opened by the methods below.
            m_sqlConnection = new SqlConnection(string.Format("data source={0};initial catalog={1};user id={2};password={3};",
    m_stDBInstance.IP, m_stDBInstance.DB, m_stDBInstance.User, m_stDBInstance.PWD));
        }
        /// <summary>
        /// 查询返回受影响的行数
        /// </summary>
        /// <param name="in_strSql"></param>
        /// <param name="in_arrayParameter"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string in_strSql, List<DBParameter> in_arrayParameter = null)
        {
            // Opens only when the connection is closed, so inside a transaction the already open
            // connection is reused.
            if (m_sqlConnection.State == System.Data.ConnectionState.Closed)
                m_sqlConnection.Open();

            SqlCommand _cmd = new SqlCommand(in_strSql);
            _cmd.Connection = m_sqlConnection;
            InitCmdParam(_cmd, in_arrayParameter);
            if (m_sqlTransaction != null)
                _cmd.Transaction = m_sqlTransaction;
            int _iRows = _cmd.ExecuteNonQuery();
            // The connection is closed only outside a transaction, which keeps it open for later
            // commands in the same transaction.
            if (m_sqlTransaction == null)
                m_sqlConnection.Close();
            return _iRows;
        }

        #region 以下是私有方法
        /// <summary>
        /// Shared by every command builder; a null list adds no parameters.
        /// </summary>
        private static void InitCmdParam(SqlCommand sqlCommand, List<DBParameter> in_arrayParameter)
        {
            if (in_arrayParameter != null)
            {
                foreach (var item in in_arrayParameter)
                {
                    // Value is set first, and any given DbType then overrides the SQL type that
                    // SqlParameter inferred from that value.
                    SqlParameter param = new SqlParameter(item.Field, item.Value);
                    param.Direction = item.Action;
                    if (item.DbType != null)
                    {
                        param.SqlDbType = item.DbType.Value;
                    }
                    if (item.Size != null)
                    {
                        param.Size = item.Size.Value;
                    }
                    if (!string.IsNullOrEmpty(item.TypeName))
                    {
                        param.TypeName = item.TypeName;
                    }
                    sqlCommand.Parameters.Add(param);
                }
            }
        }
        #endregion

        public object ExecuteScalar(string in_strSql, List<DBParameter> in_arrayParameter = null)
        {
            if (m_sqlConnection.State == System.Data.ConnectionState.Closed)
                m_sqlConnection.Open();

            SqlCommand _cmd = new SqlCommand(in_strSql);
            _cmd.Connection = m_sqlConnection;
            InitCmdParam(_cmd, in_arrayParameter);
            if (m_sqlTransaction != null)
                _cmd.Transaction = m_sqlTransaction;
            // Returns the first column of the first row, or null when the query yields no rows, as
            // SqlCommand.ExecuteScalar does.
            object _iRows = _cmd.ExecuteScalar();
            if (m_sqlTransaction == null)
                m_sqlConnection.Close();
            return _iRows;
        }
        /// <summary>
        /// 查询返回查询的数据
        /// </summary>
        /// <param name="in_strSql"></param>
        /// <returns></returns>
        public System.Data.DataTable Query(string in_strSql, List<DBParameter> in_arrayParameter = null)
        {
            // Does not open the connection itself. SqlDataAdapter.Fill opens a closed connection
            // and closes it again but leaves an open one open, so use inside a transaction keeps
            // working.
            SqlCommand _cmd = new SqlCommand(in_strSql);
            _cmd.Connection = m_sqlConnection;
            InitCmdParam(_cmd, in_arrayParameter);
            if (m_sqlTransaction != null)
                _cmd.Transaction = m_sqlTransaction;
            SqlDataAdapter _dataAdapter = new SqlDataAdapter(_cmd);
            DataTable _dataTable = new DataTable();
            _dataAdapter.Fill(_dataTable);
            return _dataTable;
        }
        
        public List<T> Query<T>(string in_strSql, Action<IDataReader, T, string, int> in_funCallback, List<DBParameter> in_arrayParameter = null)
        {
            List<T> list = new List<T>();
            SqlDataReader reader = null;

            try
            {
                // Inside a transaction, the connection is already open from BeginTransaction.
                if (m_sqlTransaction == null)
                    if (m_sqlConnection.State == System.Data.ConnectionState.Closed)
                        m_sqlConnection.Open();
                SqlCommand _cmd = new SqlCommand(in_strSql);
                _cmd.Connection = m_sqlConnection;
                InitCmdParam(_cmd, in_arrayParameter);
                if (m_sqlTransaction != null)
                    _cmd.Transaction = m_sqlTransaction;
                // Rows are mapped through Commonfun.DataReaderToList using the caller's callback.
                // ToList turns them all into a list before the reader is closed.
                reader = _cmd.ExecuteReader();

                // 利用Linq直接从dataReader中转到IEnurable<T>中,然后返回list哈
                list = Commonfun.DataReaderToList<T>(reader, in_funCallback).ToList();
                // 使用完毕关闭
                reader.Close();
                if (m_sqlTransaction == null)
                    m_sqlConnection.Close();
            }
            catch (System.Exception ex)
            {
                // Cleanup follows the success path: the connection closes only outside a
                // transaction, then the reader closes, and the exception is rethrown to the
                // caller.
                if (m_sqlTransaction == null)
                    if (m_sqlConnection.State == System.Data.ConnectionState.Open)
                        m_sqlConnection.Close();
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                throw ex;
            }
            return list;
        }

        public DataRow SelectFirstRow(string in_strSql, List<DBParameter> in_arrayParameter = null)
        {
            DataTable _dataTable = Query(in_strSql, in_arrayParameter);
            // An empty result gives null rather than an exception, so callers must check for null.
            if (_dataTable.Rows.Count == 0)
                return null;
            return _dataTable.Rows[0];
        }

        public List<Hashtable> Select(string in_strSql, List<DBParameter> in_arrayParameter = null)
        {
            List<Hashtable> _listTable = new List<Hashtable>();
            DataTable _dataTable = Query(in_strSql, in_arrayParameter);
            foreach (DataRow item in _dataTable.Rows)
            {
                Hashtable _hashTable = new Hashtable();
                foreach (DataColumn col in _dataTable.Columns)
                {
                    // Keys are column names, and a SQL NULL is stored as DBNull.Value rather than
                    // null.
                    _hashTable[col.ColumnName] = item[col.ColumnName];
                }
                _listTable.Add(_hashTable);
            }
            return _listTable;
        }

        /// <summary>
        /// in_arrayParameter must not be null, because the loop after execution iterates it, even
        /// though InitCmdParam accepts null.
        /// </summary>
        public void ExecuteProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter)
        {
            if (m_sqlConnection.State == System.Data.ConnectionState.Closed)
                m_sqlConnection.Open();
            SqlCommand _cmd = new SqlCommand(in_strProc, m_sqlConnection);
            _cmd.CommandType = CommandType.StoredProcedure;
            InitCmdParam(_cmd, in_arrayParameter);
            if (m_sqlTransaction != null)
                _cmd.Transaction = m_sqlTransaction;
            int _iRows = _cmd.ExecuteNonQuery();
            foreach (var item in in_arrayParameter)
            {
                if (item.Action == ParameterDirection.Output ||
                    item.Action == ParameterDirection.InputOutput ||
                    item.Action == ParameterDirection.ReturnValue)
                {
                    // After execution, the command's parameter with the same Field name holds the
                    // value returned by SQL Server. That value is copied into the caller's
                    // DBParameter.OutValue.
                    var _param = _cmd.Parameters[item.Field];
                    item.OutValue = _param.Value;
                }
            }
            if (m_sqlTransaction == null)
                m_sqlConnection.Close();
        }

        public DataTable ExecuteOutputTableProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter)
        {
            // Returns only the first result set, or null when the procedure produces none.
            DataSet _dataSet = ExecuteOutputDataSetProcedure(in_strProc, ref in_arrayParameter);
            if (_dataSet.Tables.Count == 0)
                return null;
            return _dataSet.Tables[0];
        }

        public DataSet ExecuteOutputDataSetProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter)
        {
            Dictionary<string, DBParameter> _dicDirParam = new Dictionary<string, DBParameter>();

            SqlCommand _cmd = new SqlCommand(in_strProc, m_sqlConnection);
            _cmd.CommandType = CommandType.StoredProcedure;
            InitCmdParam(_cmd, in_arrayParameter);
            if (m_sqlTransaction != null)
                _cmd.Transaction = m_sqlTransaction;

            SqlDataAdapter _dataAdapter = new SqlDataAdapter(_cmd);
            DataSet _dataSet = new DataSet();
            // Fill reads every result set to the end before the output parameters below are read.
            // SQL Server sends output values only after the results.
            _dataAdapter.Fill(_dataSet);
            foreach (var item in in_arrayParameter)
            {
                if (item.Action == ParameterDirection.Output ||
                    item.Action == ParameterDirection.InputOutput ||
                    item.Action == ParameterDirection.ReturnValue)
                {
                    SqlParameter _paramVal = _cmd.Parameters[item.Field];
                    item.OutValue = _paramVal.Value;
                }
            }
            return _dataSet;
        }

        #region 事务 
        public void BeginTransaction()
        {
            // A second BeginTransaction while one is open is ignored. Calls therefore do not nest,
            // and one Commit or Rollback ends everything.
            if (m_sqlTransaction == null)
            {
                if (m_sqlConnection.State == System.Data.ConnectionState.Closed)
                    m_sqlConnection.Open();
                m_sqlTransaction = m_sqlConnection.BeginTransaction();
            }
        }

        public void Rollback()
        {
            if (m_sqlTransaction != null)
            {
                m_sqlTransaction.Rollback();
                // Clearing the field and closing the connection returns the helper to per-call
                // open and close behaviour.
                m_sqlTransaction = null;
                m_sqlConnection.Close();
            }
        }

        public void Commit()
        {
            if (m_sqlTransaction != null)
            {
                m_sqlTransaction.Commit();
                m_sqlTransaction = null;
                m_sqlConnection.Close();
            }
        }
        #endregion

        public void Dispose()
        {
            try
            {
                // A pending transaction is rolled back before the connection is disposed. Any
                // exception during this cleanup is swallowed, so Dispose never throws.
                if (m_sqlTransaction != null)
                {
                    m_sqlTransaction.Rollback();
                }
                m_sqlConnection.Dispose();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
