/*
 * Lists entries for the HHOnline key from master.dbo.GraspcwZt, returning none when that table is
 * absent. Each entry is validated by two sysdata values, versionno and TradeVersion.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("HHOnline")]
    public class HHOnlineHandler : AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            var zhangTaos = new List<ZhangTaoEntity>();
            //判断是否存在GraspcwZt表
            bool hasGraspcwZt = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('master.dbo.GraspcwZt','U'),-1)") != -1;
            // OBJECT_ID is NULL for a missing table and ISNULL turns it into -1, so this returns
            // the list empty.
            if (!hasGraspcwZt)
            {
                //不存在时，返回空的账套数据
                return zhangTaos;
            }

            DataTable dbs = Db.Query("SELECT [order], dbname, fullname FROM master.dbo.GraspcwZt");
            foreach (DataRow db in dbs.Rows)
            {
                // fullname becomes the entry's name and dbname its database.
                zhangTaos.Add(new ZhangTaoEntity(db["fullname"]?.ToString(), db["dbname"]?.ToString()));
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            string versionno = Db.ExecuteScalar<string>($"SELECT SubValue FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE SubName = 'versionno'");
            if (string.IsNullOrEmpty(versionno)) return false;
            // Only the last seven characters count; e.g. a value ending "1271005" yields first
            // digits 12 and next digits 71, which pass. A value shorter than seven characters
            // makes Substring throw.
            string onlineversion = versionno.Substring(versionno.Length - 7, 7);
            //只涉及到12年71之后的版本
            if (Convert.ToInt32(onlineversion.Substring(0, 2)) < 12) return false;
            // When the first two digits are 12, the next two must be at least 71: 1270 is
            // rejected, while 1301 already passed the check above. Non-digit characters make
            // Convert.ToInt32 throw.
            if (Convert.ToInt32(onlineversion.Substring(0, 2)) == 12 && Convert.ToInt32(onlineversion.Substring(2, 2)) < 71) return false;
            int dbtradeversion = Db.ExecuteScalar<int>($"SELECT SubValue, SubComment FROM [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata WHERE SubName = 'TradeVersion' ");
            int[] normalVersion = new int[] { 0, 1, 2, 3, 4 };
            // Only TradeVersion values 0 through 4 are accepted; any other value is logged and
            // rejected.
            if (!normalVersion.Contains(dbtradeversion))//如果不是 0 1 2 3 4  普通版、 标准版、 商业版 、超市版  专业版
            {
                Logger.Error($"数据库[{zhangTao.Database}]贸易版本[{dbtradeversion}]暂不支持,已跳过");
                return false;
            }
            return true;//检查通过
        }
    }
}
