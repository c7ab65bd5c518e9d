namespace Galbenia.Web.Common
{
    /// <summary>
    /// 报表的打印设置
    /// </summary>
    public class PrintInfo
    {
    }
}
