using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// What the page needs to know of the browser: whether it renders in standards mode
    /// (everything but Internet Explorer before 8).
    /// </summary>
    public partial class HttpBrowserInfo
    {
        private readonly bool isStandard;

        public HttpBrowserInfo(HttpRequest request)
        {
            HttpBrowserCapabilities browser = request != null ? request.Browser : null;
            isStandard = browser == null || browser.Browser != "IE" || browser.MajorVersion >= 8;
        }

        public bool IsStandard
        {
            get { return isStandard; }
        }
    }
}
