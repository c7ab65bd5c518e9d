/*
 * Appends timestamped ERROR entries to Log.txt in the application's base directory, creating the
 * file first if it does not exist yet.
 */
using System.IO;

namespace ConfigGuide.Util
{
    public static class Logger
    {
        /// <summary>
        /// Placeholders in order: 0 is the time, 1 the managed thread id, 2 the level, 3 the
        /// message, 4 the exception text.
        /// </summary>
        private static string logTemplate = "时间：{0}\t[{1}]\r\n" +
                                            "级别：{2}\r\n" +
                                            "日志：{3}\r\n" +
                                            "堆栈：{4}\r\n";

        public static void Error(string content,System.Exception ex=null)
        {
            string logFile = System.AppDomain.CurrentDomain.BaseDirectory + "Log.txt";
            if (!File.Exists(logFile))
            {
                FileStream fs = File.Create(logFile);
                fs.Close();
                fs.Dispose();
            }
            // The true argument opens the file for appending, so earlier entries are kept.
            using (StreamWriter sw = new StreamWriter(logFile, true))
            {
                // When ex is null, the last placeholder formats as empty text.
                string temp =string.Format(logTemplate, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), System.Threading.Thread.CurrentThread.ManagedThreadId,"ERROR", content, ex==null?null: ex.ToString());
                sw.WriteLine(temp);
            }
        }
    }
}
