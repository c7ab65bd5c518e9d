/*
 * Downloads over HTTP in three ways. One starts an async file download whose progress and
 * completion go to caller-supplied WebClient handlers. One fetches a string synchronously. One
 * copies a response to disk in 1 KB chunks, reporting a whole-number percentage and pumping the
 * WinForms message loop between chunks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SellaTix.Upgrade.Utils
{
    public static class HttpHelper
    {
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns>下载过程异常throw</returns>
        public static void DownzipAsync(string url, string filePath, DownloadProgressChangedEventHandler downloadProgressChanged, AsyncCompletedEventHandler downloadFileCompleted)
        {
            try
            {
                WebClient wc = new WebClient();
                wc.DownloadProgressChanged += downloadProgressChanged;
                wc.DownloadFileCompleted += downloadFileCompleted;
                string file = url;
                string dir = Path.GetDirectoryName(filePath);
                // The target directory is created first so the file can be written into it.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // This returns once the download has started. Errors raised later arrive in
                // downloadFileCompleted's event args, so only synchronous failures such as a
                // malformed URI reach the rethrow.
                wc.DownloadFileAsync(new System.Uri(file), filePath);
            }
            catch
            {
                throw;
            }
        }
        public static string DownString(string url)
        {
            try
            {
                WebClient wc = new WebClient();
                return wc.DownloadString(url);
            }
            catch
            {
                throw;
            }
        }
        public static void DownloadFile(string url, string filename, Action<int> progress)
        {
            string dir = Path.GetDirectoryName(filename);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            var request = HttpWebRequest.Create(url) as HttpWebRequest;
            var response = request.GetResponse() as HttpWebResponse;

            long totalBytes = response.ContentLength; //总量
            Stream st = response.GetResponseStream();
            Stream so = new FileStream(filename, System.IO.FileMode.Create);

            long totalDownloadedByte = 0;
            byte[] by = new byte[1024];
            // Reads are done before the loop and at the end of each pass, so the loop stops on the
            // first zero-length read.
            int osize = st.Read(by, 0, (int)by.Length);
            while (osize > 0)
            {
                totalDownloadedByte = osize + totalDownloadedByte;
                // Lets queued window messages run so a UI-thread caller stays responsive during
                // the blocking copy.
                Application.DoEvents();
                so.Write(by, 0, osize);
                osize = st.Read(by, 0, (int)by.Length);
                // Percent is rounded up from bytes written against Content-Length. For example,
                // after 1024 of 2048 bytes the callback receives 50.
                double present = Math.Ceiling(totalDownloadedByte * 100f / totalBytes);
                progress?.Invoke((int)present);
            }
            so.Close();
            st.Close();
        }
    }
}
