using System.Collections.Concurrent;
using System.Web;
using Galbenia.Configuration;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 请求日志队列：每个请求一条 <see cref="LogItem"/>，由日志模块取走写出。
    /// </summary>
    public static class LogQueue
    {
        private const string ItemKey = "__LogItem";
        private const int MaxCount = 10000;
        private static readonly ConcurrentQueue<LogItem> queue = new ConcurrentQueue<LogItem>();

        public static bool LogEnabled
        {
            get { return AppSettings.GetBool("LogModule.Enabled"); }
        }

        /// <summary>
        /// Set by the log module that drains the queue; none runs in this assembly.
        /// </summary>
        public static bool LogModuleStarted { get; set; }

        public static bool LogDbEnabled
        {
            get { return AppSettings.GetBool("LogModule.GalbeniaLogToDB"); }
        }

        public static ConcurrentQueue<LogItem> Queue
        {
            get { return queue; }
        }

        /// <summary>
        /// The request's item, made on first use; null when logging is off.
        /// </summary>
        public static LogItem GetLogItem(HttpContext context)
        {
            if (!LogEnabled || context == null)
            {
                return null;
            }
            var item = context.Items[ItemKey] as LogItem;
            if (item == null)
            {
                item = new LogItem { Url = context.Request.RawUrl, IP = WebUtils.GetIP() };
                context.Items[ItemKey] = item;
            }
            return item;
        }

        /// <summary>
        /// The oldest items are dropped once the queue is full.
        /// </summary>
        public static void Add(LogItem item)
        {
            queue.Enqueue(item);
            LogItem dropped;
            while (queue.Count > MaxCount && queue.TryDequeue(out dropped))
            {
            }
        }
    }
}
