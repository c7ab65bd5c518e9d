/*
 * Lists entries for the FuZhuangMuYing key and validates their version. GetZhangTaos returns
 * nothing unless master.dbo.ReadDataBase exists. Otherwise it walks user databases not listed in
 * that table, skips offline ones, and keeps those holding an FZBSXIWAZTInfo table, named by its
 * ZTName. Check reads IssueVersion from sysdata and accepts it only for a known product at or
 * above that product's minimum.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("FuZhuangMuYing")]
    public class FuZhuangMuYingHandler : AErpHandler
    {
        private const string NET = "管家婆服装.netII";
        private const string MUYING = "母婴用品管理系统";

        /// <summary>
        /// Minimum main version per product name; keys equal NET and MUYING, and a name found in
        /// neither key skips the minimum check.
        /// </summary>
        private Dictionary<string, double> versionLimit = new Dictionary<string, double>()
        {
            { "管家婆服装.netII", 10.03 },
            { "母婴用品管理系统", 3.03 }
        };

        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            // OBJECT_ID gives NULL for an absent user table and ISNULL maps that to -1, so a
            // missing ReadDataBase returns this list empty.
            var zhangTaos = new List<ZhangTaoEntity>();
            //判断是否存在ReadDataBase表
            bool hasReadDatabase = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('master.dbo.ReadDataBase','U'),-1)") != -1;
            if (!hasReadDatabase)
            {
                //不存在时，返回空的账套数据
                return zhangTaos;
            }
            // {0} receives the database name with each ] doubled so it stays one bracketed
            // identifier, e.g. a]b becomes [a]]b].
            string findSql = "IF EXISTS(SELECT 1 FROM [{0}].dbo.sysobjects WHERE name='FZBSXIWAZTInfo') SELECT 1 ELSE SELECT 0";
            // Databases already recorded in master.dbo.ReadDataBase are excluded along with the
            // system and sample ones.
            DataTable dbs = Db.Query("SELECT name AS dbname FROM sys.databases WHERE name NOT IN ('master', 'tempdb', 'model', 'msdb', 'pubs', 'Northwind') AND name NOT IN(SELECT DBName FROM master.dbo.ReadDataBase)");
            foreach (DataRow db in dbs.Rows)
            {
                // IsOnline is tested before any query touches the database; offline ones are
                // logged and skipped.
                if (!IsOnline(db["dbname"].ToString())) { Logger.Error($"数据库[{db["dbname"].ToString()}]已脱机，跳过此数据库.");continue; }
                if (Db.ExecuteScalar<int>(string.Format(findSql, db["dbname"].ToString().Replace("]", "]]"))) == 1)
                {
                    // The name comes from the first ZTName row returned, and the database name is
                    // kept for Check.
                    var zt = Db.ExecuteScalar<string>($"SELECT TOP 1 ZTName FROM [{db["dbname"].ToString().Replace("]", "]]")}].dbo.FZBSXIWAZTInfo");
                    zhangTaos.Add(new ZhangTaoEntity(zt, db["dbname"]?.ToString()));
                }
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            // The value is expected to look like "管家婆服装.netII 10.03-24". A null result is logged
            // and skipped.
            var issueVersion = Db.ExecuteScalar<string>($"SELECT subvalue FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE subname = 'IssueVersion'");
            // Accepts a value containing either product name anywhere; null or anything else is
            // logged and rejected.
            if (issueVersion == null || (!issueVersion.Contains(NET) && !issueVersion.Contains(MUYING)))//不是NET或母婴
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            // Splitting on single spaces must give exactly two parts, e.g. "母婴用品管理系统 3.03-08"
            // gives the name and "3.03-08"; any extra space fails here.
            string[] sversion = issueVersion.Split(' ');
            if (sversion.Length != 2)
            {
                //管家婆服装.netII 10.03-24
                //母婴用品管理系统 3.03-08
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            string pname = sversion[0];
            // The version part must hold exactly one hyphen: "3.03-08" gives "3.03" and "08", and
            // the part after the hyphen is not checked further.
            string[] sversion2 = sversion[1].Split('-');
            if (sversion2.Length != 2)
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号异常（{issueVersion}），跳过此数据库。");
                return false;
            }
            // A failed parse leaves 0, below both limits; "3.02-08" for 母婴用品管理系统 gives 3.02 < 3.03
            // and is rejected, while 3.03 passes.
            double mainVersion; double.TryParse(sversion2[0], out mainVersion);
            if (versionLimit.ContainsKey(pname) && mainVersion < versionLimit[pname])
            {
                Logger.Error($"数据库[{zhangTao.Database}]发布版本号低于[{versionLimit[pname]}]，跳过此数据库。（{issueVersion}）");
                return false;
            }
            return true;//检查通过
        }
    }
}
