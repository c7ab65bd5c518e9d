/*
 * Holds a request that carries only a branch ID, and the result entry shape returned for that
 * branch's archive query.
 */
namespace EvdaTra.Entitys
{
    #region 获取门店档案
    public class BranchAtypeListRequestEntity
    {
        public string BranchID { get; set; }
    }

    public class BranchAtypeListEntity
    {
        public string BranchID { get; set; }
        public string TypeID { get; set; }
        public string FullName { get; set; }
        public string ParID { get; set; }
    }
    #endregion
}
