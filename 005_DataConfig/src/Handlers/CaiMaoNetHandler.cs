/*
 * Matches the CaiMao handler line for line but is registered under the "CaiMaoNet" key. It reads
 * the same account table and runs the same version-year check on each account database.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("CaiMaoNet")]
    public class CaiMaoNetHandler : AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            List<ZhangTaoEntity> zhangTaos = new List<ZhangTaoEntity>();

            // A missing account table maps to -1, which gives an empty list rather than a failed
            // query.
            bool dbAccountNotExists = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('IndustryTradeSystem.dbo.Account','U'),-1)") == -1;
            if (dbAccountNotExists)
            {
                return zhangTaos;
            }

            var dt = Db.Query("SELECT AccountName AS fullname, DbName FROM IndustryTradeSystem.dbo.Account");
            foreach (DataRow row in dt.Rows)
            {
                // "dbname" matches the selected DbName column because DataRow falls back to
                // case-insensitive name lookup.
                zhangTaos.Add(new ZhangTaoEntity(row["fullname"]?.ToString(), row["dbname"]?.ToString()));
            }

            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            // "]" is doubled so the name stays a single bracketed identifier.
            string versionNo = Db.ExecuteScalar<string>(string.Format(
                "SELECT SubValue FROM [{0}].dbo.T_GBL_SysDataCW WHERE SubName = 'versionnoDetail'", (zhangTao.Database ?? string.Empty).Replace("]", "]]")));
            // A missing value or one shorter than four characters fails silently.
            if (versionNo == null || versionNo.Length < 4)
            {
                return false;
            }
            int y;
            // Only a four-character prefix that parses as a number and is below the cutoff is
            // logged and rejected. A non-numeric prefix passes.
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
