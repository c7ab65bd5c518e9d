using System.Web;

namespace Galbenia.Web.Common
{
    public static class WebUtils
    {
        /// <summary>
        /// The client's address: the first X-Forwarded-For entry when a proxy gave one; null
        /// outside a request.
        /// </summary>
        public static string GetIP()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return null;
            }
            string forwarded = context.Request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            return context.Request.UserHostAddress;
        }

        /// <summary>
        /// The Content-Disposition value for a download, with the name URL-encoded so non-ASCII
        /// names survive.
        /// </summary>
        public static string EncodeAttachmentFileName(string fileName)
        {
            return "attachment; filename=" + HttpUtility.UrlPathEncode(fileName);
        }

        /// <summary>
        /// The application's virtual root, ending with "/".
        /// </summary>
        public static string AppRootPath
        {
            get
            {
                string path = HttpRuntime.AppDomainAppVirtualPath;
                if (string.IsNullOrEmpty(path))
                {
                    return "/";
                }
                return path.EndsWith("/") ? path : path + "/";
            }
        }
    }
}
