/*
 * Gives logic classes a pooled database helper for one connection string, plus that account's
 * configuration and a version number read from its sysdata table. The constructor pops a helper
 * before loading anything, because both loaders query through it. Dispose pushes that same helper
 * back, so each instance must be disposed once.
 */
using CommunicationLib.Entitys;
using EvdaTra.Cache;
using EvdaTra.Common;
using EvdaTra.DB;
using EvdaTra.Vch;
using System;
using System.Text.RegularExpressions;

namespace EvdaTra.Logic
{
    public class BaseLogic : IDisposable
    {
        protected IDBHelper m_dbHelper;
        private SingleDBPool m_singleDBPool;
        protected Config m_sysConfig;
        protected DBInstanceEntity m_stDBInstance;
        protected string m_strSecret = null;

        protected double m_dVersion = 0;

        protected string m_strIus = string.Empty;

        protected string connectionStr = string.Empty;


        public BaseLogic(string connectionStr)
        {
            this.connectionStr = connectionStr;
            m_stDBInstance = ConfigFun.FindConfigByConnectionStr(connectionStr);
            m_strSecret = m_stDBInstance.DB;//数据库密钥
            m_singleDBPool = DBConnectionPool.LoadDBPoolByConnectionStr(connectionStr);
            m_dbHelper = m_singleDBPool.Pop();
            LoadBusinessConfig();
            LoadVersion();
        }


        public void Dispose()
        {
            m_singleDBPool.Push(m_dbHelper);
        }

        private void LoadVersion()
        {
            string sql = "select subvalue from dbo.sysdata where subname = 'IssueVersion'";
            m_strIus = m_dbHelper.ExecuteScalar(sql, null).ToString();

            // Takes the first run of non-hyphen characters that follows a space: for "X 3.5-abc"
            // the match is "3.5" and m_dVersion becomes 3.5. With no space in the text there is no
            // match and m_dVersion stays 0.
            Regex regex = new Regex(@"(?<= )[^-]+");

            MatchCollection matchCollection = regex.Matches(m_strIus);

            if (matchCollection.Count > 0)
            {
                m_dVersion = double.Parse(matchCollection[0].ToString());
            }
        }

        private void LoadBusinessConfig()
        {
            m_sysConfig = ResidentCache.LoadAccountSysConfigByConnectionStr(connectionStr);
        }

        protected bool GetBranchIniOver(string branchid)
        {
            // A null branchid is interpolated as an empty string. The result is true only when a
            // branch row with that id has iniover equal to 1.
            object obj = m_dbHelper.ExecuteScalar($"select 1 from branch where iniover=1 and branchid='{branchid?.Replace("'", "''")}'", null);
            return (obj != null && obj != DBNull.Value) ? (Convert.ToInt32(obj) == 1) : false;
        }


    }
}
