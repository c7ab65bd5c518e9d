/*
 * Holds the base fields of one request's log entry, with Time set to the local time at creation.
 */
using System;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 一次请求的日志记录；公共字段由 SqlLogManager 逐个写出
    /// </summary>
    public class LogItem
    {
        public ulong RequestId;
        public string Url;
        public string IP;
        public DateTime Time = DateTime.Now;
    }
}
