/*
 * Declares the database access contract: SQL text with an optional parameter list, returned as a
 * row count, a scalar, the first row, a DataTable, a list of Hashtables or a typed list filled by
 * a per-column callback. It also covers stored procedures with ref parameter lists and explicit
 * transaction control, and is disposable, so it is used in using blocks.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace EvdaTra.DB
{
    /// <summary>
    /// 数据库查询结果转对象
    /// </summary>
    public interface IDBHelper : IDisposable
    {
        int ExecuteNonQuery(string in_strSql, List<DBParameter> in_arrayParameter = null);
        object ExecuteScalar(string in_strSql, List<DBParameter> in_arrayParameter = null);
        DataRow SelectFirstRow(string in_strSql, List<DBParameter> in_arrayParameter = null);

        DataTable Query(string in_strSql, List<DBParameter> in_arrayParameter = null);
        List<Hashtable> Select(string in_strSql, List<DBParameter> in_arrayParameter = null);
        List<T> Query<T>(string in_strSql, Action<IDataReader, T, string, int> in_funCallback, List<DBParameter> in_arrayParameter = null);

        void ExecuteProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter);
        DataTable ExecuteOutputTableProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter);
        DataSet ExecuteOutputDataSetProcedure(string in_strProc, ref List<DBParameter> in_arrayParameter);

        void BeginTransaction();
        void Rollback();
        void Commit();
    }

}
