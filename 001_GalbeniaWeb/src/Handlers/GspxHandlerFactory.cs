using System.Web;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// The handler factory for *.gspx (registered in web.config): a GspxHandler for each request.
    /// </summary>
    public class GspxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            return new GspxHandler();
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}
