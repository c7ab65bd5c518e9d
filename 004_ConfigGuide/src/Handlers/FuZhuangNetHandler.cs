/*
 * Lists entries for the FuZhuangNet key and validates their version. No ReadDataBase table is
 * needed. It scans every user database except system, sample and ReportServer ones, newest first,
 * skips offline ones, and keeps those holding an FZBSXIWAZTInfo table, named by its ZTName. Check
 * applies the IssueVersion rules: a known product name and a minimum main version per product.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("FuZhuangNet")]
    public class FuZhuangNetHandler : AErpHandler
    {
        private const string NET = "管家婆服装.netII";
        private const string MUYING = "母婴用品管理系统";

        /// <summary>
        /// Keyed by the exact product text before the space; a name not found here passes without
        /// any minimum.
        /// </summary>
        private Dictionary<string, double> versionLimit = new Dictionary<string, double>()
        {
            { "管家婆服装.netII", 10.03 },
            { "母婴用品管理系统", 3.03 }
        };

        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            var zhangTaos = new List<ZhangTaoEntity>();
            // The database name fills {0} with each ] doubled so it stays one bracketed
            // identifier.
            string findSql = "IF EXISTS(SELECT 1 FROM [{0}].dbo.sysobjects WHERE name='FZBSXIWAZTInfo') SELECT 1 ELSE SELECT 0";
            // ORDER BY create_date DESC puts newer databases first in the returned list.
            DataTable dbs = Db.Query("SELECT name AS dbname FROM sys.databases WHERE name NOT IN ('master', 'tempdb', 'model', 'msdb', 'pubs', 'Northwind', 'ReportServer', 'ReportServerTempDB')"
            + "ORDER BY create_date DESC");
            foreach (DataRow db in dbs.Rows)
            {
                if (!IsOnline(db["dbname"].ToString())) { Logger.Error($"数据库[{db["dbname"].ToString()}]已脱机，跳过此数据库。"); continue; }
                if (Db.ExecuteScalar<int>(string.Format(findSql, db["dbname"].ToString().Replace("]", "]]"))) == 1)
                {
                    var zt = Db.ExecuteScalar<string>($"SELECT TOP 1 ZTName FROM [{db["dbname"].ToString().Replace("]", "]]")}].dbo.FZBSXIWAZTInfo");
                    zhangTaos.Add(new ZhangTaoEntity(zt, db["dbname"]?.ToString()));
                }
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            // IssueVersion must have exactly one space and one hyphen. A null result is logged and
            // skipped.
            var issueVersion = Db.ExecuteScalar<string>($"SELECT subvalue FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE subname = 'IssueVersion'");
            if (issueVersion == null || (!issueVersion.Contains(NET) && !issueVersion.Contains(MUYING)))//不是NET或母婴
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            // E.g. "管家婆服装.netII 10.03-24" splits into the product name and "10.03-24"; any other
            // count of space-separated parts is rejected.
            string[] sversion = issueVersion.Split(' ');
            if (sversion.Length != 2)
            {
                //管家婆服装.netII 10.03-24
                //母婴用品管理系统 3.03-08
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            string pname = sversion[0];
            // "10.03-24" must split into exactly "10.03" and "24".
            string[] sversion2 = sversion[1].Split('-');
            if (sversion2.Length != 2)
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            // If parsing fails, mainVersion stays 0 and falls below either limit; 10.02 for
            // 管家婆服装.netII is rejected, 10.03 passes.
            double mainVersion;
            double.TryParse(sversion2[0], out mainVersion);
            if (versionLimit.ContainsKey(pname) && mainVersion < versionLimit[pname])
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号低于[{versionLimit[pname]}]，跳过此数据库。（{issueVersion}）");
                return false;
            }
            return true;//检查通过
        }
    }
}
