namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Web 服务的基类
    /// </summary>
    public class WebServiceBase
    {
    }
}
