namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 范围边界的类型
    /// </summary>
    public enum RangeBoundaryType
    {
        /// <summary>不检查该边界</summary>
        Ignore,
        /// <summary>包括边界值</summary>
        Inclusive,
        /// <summary>不包括边界值</summary>
        Exclusive
    }
}
