/*
 * Defines the base for product-specific handlers that list accounts and decide whether each can be
 * used. The class is marked as a StructureMap plugin family. Every handler shares one SQLHelper,
 * given through the constructor or the Db setter. Callers get the list from GetZhangTaos and pass
 * each entry to Valid. Valid checks first that the account's database is online, then hands the
 * entry to the subclass's Check.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ConfigGuide.Handlers
{
    /// <summary>
    /// ERP管理软件型号处理器句柄抽象类
    /// </summary>
    [PluginFamily]
    public abstract class AErpHandler
    {
        private SQLHelper db = null;
        /// <summary>
        /// Reading Db before any helper is assigned throws NotImplementedException, so a handler
        /// built with the parameterless constructor must have Db set first.
        /// </summary>
        public SQLHelper Db { get { if (db == null) throw new NotImplementedException("未实现SQLHelper"); return db; } set { db = value; } }
        public AErpHandler() { }
        public AErpHandler(SQLHelper dbHelper) { db = dbHelper; }

        /// <summary>
        /// 判断账套对应的数据库是否在线
        /// </summary>
        /// <param name="database">数据库名</param>
        protected bool IsOnline(string database)
        {
            try
            {
                // Null becomes an empty name and single quotes are doubled, so the name stays
                // inside the SQL string literal.
                System.Data.DataSet ds = Db.Execute(string.Format("SELECT DATABASEPROPERTYEX('{0}','status') AS DbState", (database ?? string.Empty).Replace("'", "''")));
                // An unknown database gives a NULL status, so the comparison fails and the method
                // returns false.
                if (ds.Tables[0].Rows[0]["DbState"]?.ToString().ToUpper() == "ONLINE")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failed query is logged and counted as offline rather than thrown to the
                // caller.
                Logger.Error(string.Format("检测数据库[{0}]联机状态时发生异常", database), ex);
            }

            return false;
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        public virtual bool TestConnection(bool showError = true)
        {
            return Db.TestConnection(showError);
        }

        /// <summary>
        /// 获取账套
        /// </summary>
        public abstract List<ZhangTaoEntity> GetZhangTaos();

        /// <summary>
        /// 检查账套是否可用
        /// </summary>
        protected abstract bool Check(ZhangTaoEntity zhangTao);

        /// <summary>
        /// 检查账套是否可用
        /// </summary>
        public bool Valid(ZhangTaoEntity zhangTao)
        {
            // A null zhangTao throws here. An offline database skips Check, so subclass queries
            // never touch it.
            if (!IsOnline(zhangTao.Database))
            {
                Logger.Error(string.Format("数据库[{0}]已脱机，跳过此数据库.", zhangTao.Database), null);
                return false;
            }
            
            return Check(zhangTao);
        }
    }
}
