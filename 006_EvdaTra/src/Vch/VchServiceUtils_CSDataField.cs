namespace EvdaTra.Vch
{
    /// <summary>
    /// Field names used for colour and size data in voucher payloads.
    /// </summary>
    public static class VchServiceUtils_CSDataField
    {
        /// <summary>
        /// 颜色列表
        /// </summary>
        public static string DF_ColorList = "_colorList";

        /// <summary>
        /// 尺码列表
        /// </summary>
        public static string DF_SizeList = "_sizeList";

        /// <summary>
        /// 分配颜色
        /// </summary>
        public static string DF_ColorQty = "_detailQty";

        /// <summary>
        /// 分配尺码
        /// </summary>
        public static string DF_SizeQty = "_detailQty";

        /// <summary>
        /// 自由搭配分配数量
        /// </summary>
        public static string DF_AulSizeQty = "_aulDetailQty";

        /// <summary>
        /// 分配颜色&尺码
        /// </summary>
        public static string DF_CS = "_colorSizeQty";

        /// <summary>
        /// 尺码扩展前缀
        /// </summary>
        public static string DF_ExpandSizePre = "size_";

        /// <summary>
        /// 独立码编码
        /// </summary>
        public static string DF_UniqueCode = "uniquecode";
    }
}
