/*
 * Records SQL executions and keeps per-request values in the logical call context. SqlExecuteItem
 * holds one statement's connection, timing, error and outcome. InitCallContext stores the request
 * path and client IP, then stops for the listed ajax actions. For any other request it creates a
 * request id, stamps it on the queued log item if one exists, and hands off to the registered
 * context manager. SetValue and GetValue read and write that call context, and GetSessionValue
 * falls back to it when there is no HttpContext.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using Galbenia.Web.Script;
using System.Web;

namespace Galbenia.Web.Common
{
    public class SqlExecuteItem
    {
        public string Sql;
        public string DbServer;
        public MySqlConnection Connection;
        public long ElapsedMilliseconds;
        public Exception Exception;
        /// <summary>
        /// 是否执行成功. 未知 False
        /// </summary>
        public bool Status;

        public SqlExecuteItem(string sql, MySqlConnection connection)
        {
            this.Sql = sql;
            // DbServer takes the connection's database name, so a null connection throws here.
            this.DbServer = connection.Database;
            this.Connection = connection;
        }
    }

    /// <summary>
    /// 应用程序环境
    /// 
    /// </summary>
    public static class ApplicationContext
    {
        /// <summary>
        /// Stays null until RegisterContextManager runs, and InitCallContext then skips provider
        /// initialization.
        /// </summary>
        private static IApplicationContext _sessionProvider = null;
        static IList<string> ignoreAjax;

        static ApplicationContext()
        {
            // Entries must match PathInfo exactly, with the leading slash and the same case,
            // because List.Contains uses ordinary string equality.
            ignoreAjax = new List<string>();
            ignoreAjax.Add("/_LogGalbeniaClientSpeed");
            ignoreAjax.Add("/GetServerStatus");
            ignoreAjax.Add("/RemoveSessionData");
        }

        public static void RegisterContextManager(IApplicationContext manager)
        {
            if (manager == null)
            {
                throw new MessageException("注册ApplicationContext管理器不能为null");
            }
            _sessionProvider = manager;
        }

        /// <summary>
        /// 从RouteValue，Session，Cookie中初始化，在Global.asax的Application_BeginRequest中
        /// </summary>
        internal static void InitCallContext(HttpContext context)
        {
            // Both values are set before the ajax filter, so even ignored requests carry a URL and
            // IP.
            SetValue("_RequestUrl", context.Request.Path);//为SysLog设置requestUrl
            SetValue("_RequestIP", WebUtils.GetIP());

            if (FilterAjaxRequest(context))
            {
                return;
            }

            // A failure here is logged and swallowed, so the request continues, possibly without a
            // _RequestID.
            try
            {
                ulong requestId = Cuid.NewCuid();
                var log = LogQueue.GetLogItem(context);
                if (log != null)
                {
                    // log 可能为 null
                    log.RequestId = requestId;
                }
                SetValue("_RequestID", requestId);
                
                // 对于非Session获取到的信息，需Ajax重新加载
                if (_sessionProvider != null)
                {
                    _sessionProvider.Initialize(context);
                }
            }
            catch (Exception ex)
            {
                InternalUtils.LogError("[InitCallContext]", ex, context.Request,context.Session);
            }
        }

        private static bool isGalbeniaWebRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            return request.Path.Contains("Galbenia.Web")
                || request.Path.Contains("_Sys/")
                ;
        }


        /// <summary>
        /// For "/Page.ajax/GetServerStatus" the extension is ".ajax" and PathInfo is
        /// "/GetServerStatus", so this returns true.
        /// </summary>
        private static bool FilterAjaxRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            string ext = request.CurrentExecutionFilePathExtension;
            string actionName = request.PathInfo;
            if (ext != ".ajax")
            {
                return false;
            }
            return ignoreAjax.Contains(actionName);
        }


        public static void SetValue(string key, object value)
        {
            CallContext.LogicalSetData(key, value);
        }

        public static object GetValue(string key)
        {
            return CallContext.LogicalGetData(key);
        }

        public static object GetSessionValue(string key)
        {
            HttpContext httpContext = HttpContext.Current;
            // Outside a web request, the same key is read from the call context instead of the
            // session.
            if (httpContext == null) return CallContext.LogicalGetData(key);
            return httpContext.Session[key];
        }


    }
}
