/*
 * Extends LogItem with two long fields, RequestGuid and ClientElapsed.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 客户端上报的一次请求的速度记录
    /// </summary>
    public class ClientLogItem : LogItem
    {
        public long RequestGuid;
        public long ClientElapsed;
    }
}
