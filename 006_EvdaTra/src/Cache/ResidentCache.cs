/*
 * Keeps per-process caches of two kinds of account settings, each loaded from a SQL Server
 * database on first request and then served from memory. LoadExternalAPIConfig reads the
 * ExternalAPIConfig table into a key/value dictionary. GetCodeName then checks that the required
 * posting keys exist and fills each one's display name from its lookup table. LoadAccountSysConfig
 * and LoadAccountSysConfigByConnectionStr build a Config from a database helper, sharing one
 * dictionary and one lock. No code here removes or refreshes an entry once it is stored.
 */
using EvdaTra.DB;
using EvdaTra.Entitys;
using EvdaTra.Vch;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

namespace EvdaTra.Cache
{
    /// <summary>
    /// All members are static, so the caches are shared by every caller in the process, and each
    /// cache is guarded by its own lock object.
    /// </summary>
    public class ResidentCache
    {
        /// <summary>
        /// Keyed by in_strSecret, then by K_Field. The inner dictionary itself is returned to
        /// callers, so a change made by one caller is seen by every later caller.
        /// </summary>
        private static Dictionary<string, Dictionary<string, ExternalAPIConfigEntity>> m_dicExternalAPIConfig = new Dictionary<string, Dictionary<string, ExternalAPIConfigEntity>>();
        /// <summary>
        /// Keyed by a secret or by a connection string, depending on which load method stored the
        /// entry; both kinds of key share this one dictionary.
        /// </summary>
        private static Dictionary<string, Config> m_dicAccountSysConfig = new Dictionary<string, Config>();
        /// <summary>
        /// Guards m_dicExternalAPIConfig and is held for the whole database load, so concurrent
        /// first loads for different secrets run one after another.
        /// </summary>
        private static object m_lockObject1 = new object();
        /// <summary>
        /// Guards m_dicAccountSysConfig for both LoadAccountSysConfig methods.
        /// </summary>
        private static object m_lockObject2 = new object();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string; for example O'Neil becomes O''Neil.
        /// </summary>
        private static string QuoteSqlValue(string in_strValue)
        {
            return (in_strValue ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Checks the required keys in the order Branchid, Etypeid, Btypejz, Ktypeid, Bankatypeid
        /// and throws at the first missing one. Each of the first four also needs a matching row,
        /// and the first column's fullname is written into that entry's K_Display in place.
        /// Bankatypeid is only checked for presence.
        /// </summary>
        private static void GetCodeName(IDBHelper in_dbHelper, Dictionary<string, ExternalAPIConfigEntity> in_dicConfig, string in_strSecret)
        {
            // Each lookup fills in the table, the id column and the quoted configured id; for
            // example employee, typeid and 00001 give select fullname from employee where
            // typeid='00001'.
            var sql = "select fullname from {0} where {1}='{2}' ";
            if (!in_dicConfig.ContainsKey(ConfigConst.Branchid))
                throw new Exception(in_strSecret + ":未配置过账机构");
            var config = in_dicConfig[ConfigConst.Branchid];
            var dt = in_dbHelper.Query(string.Format(sql, "Branch", "branchid", QuoteSqlValue(config.K_Value)));
            if (dt.Rows.Count > 0)
            {
                config.K_Display = dt.Rows[0][0].ToString();
            }
            else
                throw new Exception(in_strSecret + ":过账机构配置错误(branchid=" + config.K_Value + ")");
            //经手人
            if (!in_dicConfig.ContainsKey(ConfigConst.Etypeid))
                throw new Exception(in_strSecret + ":未配置过账经手人");
            config = in_dicConfig[ConfigConst.Etypeid];
            dt = in_dbHelper.Query(string.Format(sql, "employee", "typeid", QuoteSqlValue(config.K_Value)));
            if (dt.Rows.Count > 0)
            {
                config.K_Display = dt.Rows[0][0].ToString();
            }
            else
                throw new Exception(in_strSecret + ":过账经手人配置错误(typeid=" + config.K_Value + ")");
            //往来单位
            if (!in_dicConfig.ContainsKey(ConfigConst.Btypejz))
                throw new Exception(in_strSecret + ":未配置过账往来单位");
            config = in_dicConfig[ConfigConst.Btypejz];
            dt = in_dbHelper.Query(string.Format(sql, "btype", "typeid", QuoteSqlValue(config.K_Value)));
            if (dt.Rows.Count > 0)
            {
                config.K_Display = dt.Rows[0][0].ToString();
            }
            else
                throw new Exception(in_strSecret + ":过账往来单位配置错误(typeid=" + config.K_Value + ")");
            //仓库
            if (!in_dicConfig.ContainsKey(ConfigConst.Ktypeid))
                throw new Exception(in_strSecret + ":未配置过账仓库");
            config = in_dicConfig[ConfigConst.Ktypeid];
            dt = in_dbHelper.Query(string.Format(sql, "stock", "typeid", QuoteSqlValue(config.K_Value)));
            if (dt.Rows.Count > 0)
            {
                config.K_Display = dt.Rows[0][0].ToString();
            }
            else
                throw new Exception(in_strSecret + ":过账仓库配置错误(typeid=" + config.K_Value + ")");

            if (!in_dicConfig.ContainsKey(ConfigConst.Bankatypeid))
            {
                throw new Exception(in_strSecret + ":未配置过账科目");
            }
        }

        public static Dictionary<string, ExternalAPIConfigEntity> LoadExternalAPIConfig(string in_strSecret)
        {
            lock (m_lockObject1)
            {
                Dictionary<string, ExternalAPIConfigEntity> dicConfig = null;
                if (!m_dicExternalAPIConfig.TryGetValue(in_strSecret, out dicConfig))
                {
                    if (!m_dicExternalAPIConfig.TryGetValue(in_strSecret, out dicConfig))
                    {
                        dicConfig = new Dictionary<string, ExternalAPIConfigEntity>();

                        // The helper uses the connection settings found for the secret and is
                        // disposed after validation, whether validation succeeds or throws.
                        using (var dbHelper = new MSDBHelper(Common.ConfigFun.FindConfig(in_strSecret)))
                        {
                            // Rows are read only when the ExternalAPIConfig table exists. Without
                            // the table no rows come back, the dictionary stays empty and
                            // GetCodeName throws for the missing Branchid.
                            var strSql = "IF EXISTS ( SELECT  top 1 1 FROM  dbo.sysobjects WHERE   id = OBJECT_ID(N'[dbo].[ExternalAPIConfig]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) select K_Field,K_Value from ExternalAPIConfig";
                            dbHelper.Query<ExternalAPIConfigEntity>(strSql, (reader, entity, field, i) =>
                            {
                                if (field == "K_Field")
                                {
                                    entity.K_Field = reader.GetString(i);
                                }
                                else if (field == "K_Value")
                                {
                                    entity.K_Value = reader.GetString(i);
                                }
                            }).ForEach(t =>
                            {
                                // A repeated K_Field overwrites the earlier entry, so the row read
                                // later wins.
                                dicConfig[t.K_Field] = t;
                            });

                            // Runs while the helper is still open, because it issues its own
                            // lookup queries on it.
                            GetCodeName(dbHelper, dicConfig, in_strSecret);
                        }
                        // Cached only once loaded and validated, so a failed load is tried again
                        // on the next call.
                        m_dicExternalAPIConfig[in_strSecret] = dicConfig;
                    }
                }
                return dicConfig;
            }
        }

        /// <summary>
        /// 根据数据库连接字符串缓存参数账套参数
        /// </summary>
        /// <param name="in_strSecret"></param>
        /// <returns></returns>
        public static Config LoadAccountSysConfig(string in_strSecret)
        {
            lock (m_lockObject2)
            {
                Config dicConfig = null;
                if (!m_dicAccountSysConfig.TryGetValue(in_strSecret, out dicConfig))
                {
                    if (!m_dicAccountSysConfig.TryGetValue(in_strSecret, out dicConfig))
                    {
                        using (var dbHelper = new MSDBHelper(Common.ConfigFun.FindConfig(in_strSecret)))
                        {
                            // The helper is disposed as soon as the Config constructor returns. If
                            // the lookup or the constructor throws, nothing is cached and the next
                            // call tries again.
                            dicConfig = new Config(dbHelper);
                        }

                        m_dicAccountSysConfig[in_strSecret] = dicConfig;
                    }
                }
                return dicConfig;
            }
        }

        /// <summary>
        /// 根据数据库连接字符串缓存参数账套参数
        /// </summary>
        /// <param name="connectionStr"></param>
        /// <returns></returns>
        public static Config LoadAccountSysConfigByConnectionStr(string connectionStr)
        {
            lock (m_lockObject2)
            {
                Config dicConfig = null;
                if (!m_dicAccountSysConfig.TryGetValue(connectionStr, out dicConfig))
                {
                    if (!m_dicAccountSysConfig.TryGetValue(connectionStr, out dicConfig))
                    {
                        // Works like LoadAccountSysConfig but resolves settings from a connection
                        // string. Because the dictionary is shared, an entry stored under a string
                        // equal to some secret is also returned by LoadAccountSysConfig for that
                        // secret.
                        using (var dbHelper = new MSDBHelper(Common.ConfigFun.FindConfigByConnectionStr(connectionStr)))
                        {
                            dicConfig = new Config(dbHelper);
                        }

                        m_dicAccountSysConfig[connectionStr] = dicConfig;
                    }
                }
                return dicConfig;
            }
        }
    }
}
