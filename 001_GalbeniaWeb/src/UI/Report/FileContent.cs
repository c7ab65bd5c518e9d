using System.Web;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// A page whose answer is a file written straight to the response, not a rendered script.
    /// </summary>
    public class FileContent : Page
    {
        /// <summary>
        /// Sends what was written and ends the request; what the page's script writes after it is
        /// not sent.
        /// </summary>
        protected void End()
        {
            HttpResponse response = Context.Response;
            response.Flush();
            response.SuppressContent = true;
            HttpApplication application = Context.HttpContext.ApplicationInstance;
            if (application != null)
            {
                application.CompleteRequest();
            }
        }

        /// <summary>The data source of a pager on the user's page (kept in the session).</summary>
        protected IPagerDataSource GetPagerDataSource(string pagerId)
        {
            return Controller.GetPagerInfo(Context.Session, pagerId).DataSource;
        }
    }
}
