using System.Web.SessionState;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 一个获取 <see cref="HttpSessionState"/> 的 <see cref="AjaxAsyncHandler"/>。
    /// </summary>
    class AjaxAsyncHandlerWithSession : AjaxAsyncHandler, IRequiresSessionState
    {

    }
}
