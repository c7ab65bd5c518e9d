using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>The SQL log a monitor page follows: one queue per session.</summary>
    public static partial class SqlLog
    {
        public static string GetQueueId(HttpContext context)
        {
            return context != null && context.Session != null ? context.Session.SessionID : null;
        }
    }
}
