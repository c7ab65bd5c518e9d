/*
 * Lists the accounts stored in the IndustryTradeSystem account table and accepts an account only
 * if its version text passes a year check. The plugin key equals the string held in
 * AppInfo.ERPName.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("CaiMao")]
    public class CaiMaoHandler : AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            List<ZhangTaoEntity> zhangTaos = new List<ZhangTaoEntity>();

            // OBJECT_ID is NULL when the table is missing, and ISNULL turns that into -1, so the
            // method returns an empty list instead of failing on the query below.
            bool dbAccountNotExists = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('IndustryTradeSystem.dbo.Account','U'),-1)") == -1;
            if (dbAccountNotExists) {
                return zhangTaos;
            }

            var dt = Db.Query("SELECT AccountName AS fullname, DbName FROM IndustryTradeSystem.dbo.Account");
            foreach (DataRow row in dt.Rows)
            {
                // The code reads "dbname" although the query selects DbName; DataRow column lookup
                // falls back to case-insensitive matching, so this still finds the column.
                zhangTaos.Add(new ZhangTaoEntity(row["fullname"]?.ToString(), row["dbname"]?.ToString()));
            }

            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            // Doubling any "]" keeps the database name valid inside the bracketed identifier.
            string versionNo = Db.ExecuteScalar<string>(string.Format(
                "SELECT SubValue FROM [{0}].dbo.T_GBL_SysDataCW WHERE SubName = 'versionnoDetail'", (zhangTao.Database ?? string.Empty).Replace("]", "]]")));
            // No row, a NULL value or fewer than four characters rejects the account without
            // logging.
            if (versionNo == null || versionNo.Length < 4)
            {
                return false;
            }
            int y;
            // Only the first four characters are parsed. A prefix such as "v1.2" is not a number,
            // so TryParse fails and the account is accepted. Only a numeric prefix below the
            // cutoff is logged and rejected.
            if (int.TryParse(versionNo.Substring(0, 4), out y) && y < 2018)
            {
                Logger.Error(string.Format("账套[{0}]对应的数据库[{1}]发布于{2}年，版本过低，不提供支持。"
                    + "（星云全渠道业务同步中心仅支持财贸2018年之后的版本。）", zhangTao.Name, zhangTao.Database, y), null);
                return false;
            }

            return true;
        }
    }
}
