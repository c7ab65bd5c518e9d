/*
 * Server-side Ajax methods for a web client: a status probe, routes that pass client errors and
 * timing or environment data to logging, and an image-cutting call. Log and LogDataGridError both
 * produce one Error-level log entry that adds browser, client IP and request ID to the message.
 * The speed and info methods forward to loggers taken from Settings and do nothing when no logger
 * is configured or the data is null.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Logging;
using Galbenia.Web.Common;
using Galbenia.Common;
using Galbenia.Reflection;
using Galbenia.Configuration.UI;
using Galbenia.Configuration.Update;
using Galbenia.Configuration;
using Galbenia.Web.Auth;
using Galbenia.Serialization;
using System.Data;
using System.Data.Common;

namespace Galbenia.Web.Admin
{
    public class AdminService : WebService
    {
        [WebMethod(ReadOnlySession = false)]
        public string GetServerStatus()
        {
            return "在线";
        }

        [WebMethod(ReadOnlySession = true)]
        public void Log(string message)
        { 
            // The anonymous object carries the browser name and version, the client IP and the
            // _RequestID context value, so a client error can be matched to a server request.
            var logMsg = new
            {
                name = "客户端JavaScript异常日志",
                BrowserVersion = InternalUtils.GetBrowserNameVersion(),
                ClientIP = WebUtils.GetIP(),
                RequestID = ApplicationContext.GetValue("_RequestID"),
                Message = message 
            };
            Galbenia.Logging.Log.Error(logMsg);
        }

        [WebMethod(ReadOnlySession = true)]
        [NeedSyncProxy]
        public void LogDataGridError(string message)
        {
            // Shares Log's entry shape, so data-grid errors are logged the same way as other
            // client errors.
            this.Log(message);
        }

        [WebMethod(ReadOnlySession = true)]
        public void _LogGalbeniaClientSpeed(ClientLogItem item)
        {
            IClientSpeedLogger logger = Settings.ClientSpeedLogger;
            // An item is dropped when no speed logger is set or its RequestGuid is below 999999;
            // accepted items are queued on LogQueue, not passed to the logger here.
            if (logger == null || item.RequestGuid < 999999)
            {
                return;
            }

            LogQueue.Add(item);
        }

        [WebMethod(ReadOnlySession = true)]
        public void LogClientSpeed(HashObject data)
        {
            IClientSpeedLogger logger = Settings.ClientSpeedLogger;
            if (logger == null || data == null)
            {
                return;
            }

            logger.LogClientSpeed(data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void LogClientInfo(HashObject data)
        { 
            IClientInfoLogger logger = Settings.ClientInfoLogger;
            if (logger == null || data == null)
            {
                return;
            }

            logger.LogClientInfo(data);
        }

        [WebMethod(ReadOnlySession = false)]
        public HashObject CutImage(ImageCutInfo imageCutInfo)
        {
            return ImageCutUtitls.CutImage(imageCutInfo);
        }
    }
}
