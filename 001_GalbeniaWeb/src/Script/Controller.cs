using System;
using System.Web.SessionState;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Server side of a page: the class named like the script (its path with dots, under the
    /// assembly's name) whose web methods the page calls and whose state the pagers keep.
    /// </summary>
    public partial class Controller
    {
        /// <summary>The pager stored in the session under its id (by PagerBase); a missing one throws.</summary>
        internal static PagerInfo GetPagerInfo(HttpSessionState session, string pagerId)
        {
            if (session == null)
            {
                throw new InvalidOperationException("没有会话，找不到分页器 " + pagerId);
            }
            PagerInfo pagerInfo = session["pi_" + pagerId] as PagerInfo;
            if (pagerInfo == null)
            {
                throw new MessageException("分页器 " + pagerId + " 已失效，请刷新页面");
            }
            return pagerInfo;
        }

        /// <summary>The id under which the page's settings are stored; by default the configured creator's.</summary>
        public virtual string InitConfigId(string gspxControllerName, string postfix)
        {
            return Settings.IConfigIdCreator != null ? Settings.IConfigIdCreator.GetId(gspxControllerName, postfix) : null;
        }
    }
}
