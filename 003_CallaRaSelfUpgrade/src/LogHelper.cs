/*
 * Appends timestamped lines to daily text files under SelfLog\Info or SelfLog\Error, beneath the
 * process's current directory, through the single static Instance. Every public method funnels
 * into AddLog and swallows any exception, so a logging failure never reaches the caller. Each call
 * opens the day's file in append mode, writes one line and closes it again.
 */
using System;
using System.IO;

namespace CallaRa.SelfUpgrade
{
    internal class LogHelper
    {
        internal static readonly LogHelper Instance;
        static LogHelper()
        {
            Instance = new LogHelper();
        }

        public void Info(string msg)
        {
            try
            {
                AddLog(msg, LogType.Info);
            }
            catch
            {
            }
        }
        public void Error(string msg)
        {
            try
            {
                AddLog(msg, LogType.Error);
            }
            catch
            {
            }
        }
        public void Error(string msg, Exception ex)
        {
            try
            {
                // Joins the message and the exception text with "->". A null exception leaves just
                // "msg->".
                Error(string.Format("{0}->{1}", msg, ex?.ToString()));
            }
            catch
            {
            }

        }
        public void Error(Exception ex)
        {
            try
            {
                // A null exception writes nothing.
                if (ex != null)
                    Error(ex?.ToString());
            }
            catch
            {
            }


        }
        enum LogType
        {
            ///<summary>普通信息</summary>
            Info,
            ///<summary>错误</summary>
            Error
        }
        static void AddLog(string msg, LogType logType)
        {
            // The enum name chooses the subfolder, so Error messages go to SelfLog\Error and Info
            // messages go to SelfLog\Info.
            string logName = logType.ToString();
            try
            {
                string dtShort = DateTime.Now.ToString("yyyy-MM-dd");
                //创建目录
                string p = Path.Combine(Environment.CurrentDirectory, "SelfLog", logName);
                if (!Directory.Exists(p))
                {
                    Directory.CreateDirectory(p);
                }
                // There is one file per local day, named in yyyy-MM-dd form.
                string fileName = System.IO.Path.Combine(p, dtShort + ".txt");
                // Append mode creates the file if it is missing and positions writes at its end.
                System.IO.FileStream FileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Append);
                System.IO.StreamWriter StreamWriter = new System.IO.StreamWriter(FileStream);
                var dt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                //开始写入
                msg = string.Format("{0}=>{1}", dt, msg);
                StreamWriter.WriteLine(msg);
                StreamWriter.Flush();
                //关闭流
                StreamWriter.Close();
                StreamWriter.Dispose();

                FileStream.Close();
                FileStream.Dispose();
            }
            catch
            {
            }
        }
    }



}
