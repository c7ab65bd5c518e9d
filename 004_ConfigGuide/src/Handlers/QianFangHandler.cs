/*
 * Lists entries for the QianFang key from master.dbo.ZtDb, using ztname as the name and dbname as
 * the database, and returns an empty list when that table is absent. Check accepts every entry
 * without querying anything.
 */
using ConfigGuide.Entity;
using ConfigGuide.Util;
using System.Collections.Generic;
using System.Data;

namespace ConfigGuide.Handlers
{
    [StructureMap.Pluggable("QianFang")]
    public class QianFangHandler : AErpHandler
    {
        public override List<ZhangTaoEntity> GetZhangTaos()
        {
            var zhangTaos = new List<ZhangTaoEntity>();
            //判断是否存在ztdb表
            bool hasGraspcwZt = Db.ExecuteScalar<long>("SELECT ISNULL(OBJECT_ID('master.dbo.ZtDb','U'),-1)") != -1;
            // OBJECT_ID is NULL for a missing ZtDb and ISNULL maps it to -1, so the list comes
            // back empty.
            if (!hasGraspcwZt)
            {
                //不存在时，返回空的账套数据
                return zhangTaos;
            }

            DataTable dbs = Db.Query("SELECT ztid, dbname, ztname FROM master.dbo.ZtDb");
            foreach (DataRow db in dbs.Rows)
            {
                zhangTaos.Add(new ZhangTaoEntity(db["ztname"]?.ToString(), db["dbname"]?.ToString()));
            }
            return zhangTaos;
        }

        protected override bool Check(ZhangTaoEntity zhangTao)
        {
            return true;//检查通过
        }
    }
}
