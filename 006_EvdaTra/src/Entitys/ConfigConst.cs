/*
 * Key names used in the ExternalAPIConfig dictionary; GetCodeName requires all five to be present.
 */
namespace EvdaTra.Entitys
{
    public struct ConfigConst
    {
        public const string Branchid = "Branchid";
        public const string Etypeid = "Etypeid";
        public const string Bankatypeid = "Bankatypeid";
        public const string Btypejz = "Btypejz";
        public const string Ktypeid = "Ktypeid";//仓库
    }
}
