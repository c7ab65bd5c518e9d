/*
 * Lists entries for the HuiHuang key from master.dbo.GraspcwZt, returning none when that table is
 * absent. Each entry is validated by versionno and TradeVersion in its sysdata table.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("HuiHuang")]
    public class HuiHuangHandler: AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            var zhangTaos = new List<ZhangTaoEntity>();
            //判断是否存在GraspcwZt表
            bool hasGraspcwZt = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('master.dbo.GraspcwZt','U'),-1)") != -1;
            // OBJECT_ID yields NULL for an absent table and ISNULL maps it to -1, so the empty
            // list is returned.
            if (!hasGraspcwZt)
            {
                //不存在时，返回空的账套数据
                return zhangTaos;
            }

            DataTable dbs = Db.Query("SELECT [order], dbname, fullname FROM master.dbo.GraspcwZt");
            foreach (DataRow db in dbs.Rows)
            {
                // Each row's fullname is the name and dbname the database.
                zhangTaos.Add(new ZhangTaoEntity(db["fullname"]?.ToString(), db["dbname"]?.ToString()));
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            string versionno = Db.ExecuteScalar<string>($"SELECT SubValue FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE SubName = 'versionno'");
            if (string.IsNullOrEmpty(versionno)) return false;
            // The last seven characters are taken, e.g. "…1271005" gives "1271005"; fewer than
            // seven characters makes Substring throw.
            string onlineversion = versionno.Substring(versionno.Length - 7, 7);
            //只涉及到12年71之后的版本
            if (Convert.ToInt32(onlineversion.Substring(0, 2)) < 12) return false;
            // First two digits below 12 fail; exactly 12 also needs the next two to be at least
            // 71, e.g. 1270 fails and 1271 passes. Non-numeric digits throw in Convert.ToInt32.
            if (Convert.ToInt32(onlineversion.Substring(0, 2)) == 12 && Convert.ToInt32(onlineversion.Substring(2, 2)) < 71) return false;
            int dbtradeversion = Db.ExecuteScalar<int>($"SELECT SubValue, SubComment FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE SubName = 'TradeVersion' ");
            int[] normalVersion = new int[] { 0, 1, 2, 3, 4 };
            // TradeVersion must be 0, 1, 2, 3 or 4; other values are logged and the entry is
            // skipped.
            if (!normalVersion.Contains(dbtradeversion))//如果不是 0 1 2 3 4  普通版、 标准版、 商业版 、超市版  专业版
            {
                Logger.Error($"数据库[{zhangTao.Database}]贸易版本[{dbtradeversion}]暂不支持,已跳过");
                return false;
            }
            return true;//检查通过
        }
    }
}
