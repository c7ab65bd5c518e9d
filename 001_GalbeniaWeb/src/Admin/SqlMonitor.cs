/*
 * Admin page that, after base initialization, puts the SQL log queue id of the current HTTP
 * request into its context under "queueId".
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace Galbenia.Web.Admin
{
    public class SqlMonitor : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["queueId"] = SqlLog.GetQueueId(this.Context.HttpContext);
        }
    }
}
