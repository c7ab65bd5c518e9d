/*
 * Lists entries for the FuZhuangS key from a GraspcwZt table in master, in GRASPFZCS, or in both,
 * and validates each by its DBVERSION value. The query is assembled from whichever tables exist,
 * each row's fullname and dbname become an entry, and no online check is made.
 */
using ConfigGuide.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("FuZhuangS")]
    public class FuZhuangSHandler : AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            var zhangTaos = new List<ZhangTaoEntity>();

            //判断master和GRASPFZCS下是否存在GraspcwZt
            bool hasGraspcwZtFromMaster = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('master.dbo.GraspcwZt','U'),-1)") != -1;
            // Each flag is true only when its GraspcwZt table exists, since OBJECT_ID is NULL for
            // an absent table and ISNULL turns that into -1.
            bool hasGraspcwZtFromGRASPFZCS = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('GRASPFZCS.dbo.GraspcwZt','U'),-1)") != -1;
            if (!hasGraspcwZtFromMaster && !hasGraspcwZtFromGRASPFZCS)
            {
                //不存在时，返回空的账套数据
                return zhangTaos;
            }

            string masterSql = "SELECT dbname, fullname FROM master.dbo.GraspcwZt";
            string grasspfzcsSql = "SELECT dbname, fullname FROM GRASPFZCS.dbo.GraspcwZt";
            var strsql = new StringBuilder();
            if (!hasGraspcwZtFromMaster && hasGraspcwZtFromGRASPFZCS)
            {
                strsql.AppendLine(grasspfzcsSql);
            }
            else if (hasGraspcwZtFromMaster && hasGraspcwZtFromGRASPFZCS)
            {
                // UNION joins both lists and drops rows that appear identically in both tables.
                strsql.AppendLine(masterSql).AppendLine("UNION").AppendLine(grasspfzcsSql);
            }
            else//其他情况
            {
                // Reached only when the table exists in master alone, since the both-missing case
                // has already returned.
                strsql.AppendLine(masterSql);
            }
            DataTable dbs = Db.Query(strsql.ToString());
            foreach (DataRow row in dbs.Rows)
            {
                // fullname becomes the entry's name and dbname its database.
                zhangTaos.Add(new ZhangTaoEntity(row["fullname"]?.ToString(), row["dbname"]?.ToString()));
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            // The database name is bracketed with ] doubled, so names with spaces or brackets
            // still form one identifier.
            var versionSql = $"select subvalue from [{zhangTao.Database?.Replace("]", "]]")}].dbo.sysdata where subname = 'DBVERSION'";
            string version = Db.ExecuteScalar<string>(versionSql);
            // Only DBVERSION values containing GJPFZ91, 92, 75 or 71 are accepted. A null value
            // is rejected.
            if (version == null || !version.Contains("GJPFZ91") && !version.Contains("GJPFZ92") && !version.Contains("GJPFZ75") && !version.Contains("GJPFZ71"))
            {
                // Rejected entries are not logged, unlike the version failures in the FuZhuangNet
                // and FuZhuangMuYing handlers.
                return false;
            }
            return true;//检查通过
        }
    }
}
