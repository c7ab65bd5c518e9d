using System.Web;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// The handler for "*.ajax" (registered in web.config): with session state when the service
    /// or the called method asks for it, or the method needs a logged-in user.
    /// </summary>
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            try
            {
                WebServiceData data = WebServiceData.GetWebServiceData(AjaxAsyncHandler.ResolveType(context.Request.FilePath));
                WebServiceMethodData method = data.GetMethodData(context.Request.PathInfo.Trim('/'));
                if (method != null && (method.RequiresSession || method.NeedLogin))
                {
                    return new AjaxAsyncHandlerWithSession();
                }
            }
            catch (System.Exception)
            {
                // The handler reports an unknown type or method itself.
            }
            return new AjaxAsyncHandler();
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}
