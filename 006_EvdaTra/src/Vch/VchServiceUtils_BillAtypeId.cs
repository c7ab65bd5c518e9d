namespace EvdaTra.Vch
{
    /// <summary>
    /// BillAtypeId 的摘要说明
    /// </summary>
    public static class VchServiceUtils_BillAtypeId
    {
        /// <summary>
        /// 默认商品编号
        /// </summary>
        public static string DF_Goods = "0000100001";

        /// <summary>
        /// 连锁配送 默认商品编号
        /// </summary>
        public static string DF_STGoods = "0000180001";

        /// <summary>
        /// 服务品项目默认编号
        /// </summary>
        public static string DF_WL = "0000190001";

        /// <summary>
        /// 现金类 默认编号
        /// </summary>
        public static string DF_Cash = "0000100003";

        /// <summary>
        /// 现金类 基础体系 默认编号
        /// </summary>
        public static string DF_BaseCash = "000010000300001";

        /// <summary>
        /// 银行类 默认编号
        /// </summary>
        public static string DF_Bank = "0000100004";

        /// <summary>
        /// 默认商品编号
        /// </summary>
        public static string DF_Ticket = "000040000300006";

        /// <summary>
        /// 储值科目默认编号
        /// </summary>
        public static string DF_VIPSAVING = "0000299999";
        /// <summary>
        /// 预收（对应往来）
        /// </summary>
        public static string DF_YUSHOU = "0000200888";
        /// <summary>
        /// 预付（对应往来）
        /// </summary>
        public static string DF_YUFU = "0000100888";
        /// <summary>
        /// 折扣额
        /// </summary>
        public static string DF_YOUHUI = "000040000300004";
    }
}
