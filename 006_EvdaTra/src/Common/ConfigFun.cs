/*
 * Keeps database settings in one concurrent dictionary, looked up either by secret or by
 * connection string; FindConfigByConnectionStr builds and stores an entry the first time it sees a
 * connection string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CommunicationLib.Entitys;

namespace EvdaTra.Common
{
    /// <summary>
    /// 配置文件功能
    /// </summary>
    public class ConfigFun
    {
        private static List<DBInstanceEntity> m_listDBInstance;
        private static ConcurrentDictionary<String, DBInstanceEntity> m_dicDBInstance;

        static ConfigFun() 
        {
            m_dicDBInstance = new ConcurrentDictionary<string, DBInstanceEntity>();
        }

        /// <summary>
        /// 查找配置
        /// </summary>
        /// <param name="in_strSecret">The secret.</param>
        /// <returns></returns>
        public static DBInstanceEntity FindConfig(string in_strSecret)
        {
            DBInstanceEntity entityDB;
            // Returns null when no entry has that key.
            m_dicDBInstance.TryGetValue(in_strSecret, out entityDB);
            return entityDB;
        }

        public static DBInstanceEntity FindConfigByConnectionStr(string connectionStr)
        {
            if (!m_dicDBInstance.ContainsKey(connectionStr))
            {
                // Pairs are split on ';' then '=', and keys are lower-cased, so "Data
                // Source=srv;Initial Catalog=db1;User ID=u;Password=p" gives IP srv, DB and Secret
                // db1 and MaxDBCon 500. A missing one of the four keys throws
                // KeyNotFoundException, and a repeated key throws from Add.
                string[] args = connectionStr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<string, string> d_args = new Dictionary<string, string>();

                foreach (string al in args)
                {
                    string[] kv = al.Split(new char[] { '=' });
                    d_args.Add(kv[0].ToLower(), kv[1]);
                }

                m_dicDBInstance[connectionStr] = new DBInstanceEntity()
                {
                    MaxDBCon = 500,
                    IP = d_args["data source"],
                    User = d_args["user id"],
                    PWD = d_args["password"],
                    DB = d_args["initial catalog"],
                    Secret = d_args["initial catalog"]
                };
            }

            return m_dicDBInstance[connectionStr];
        }
    }
}
