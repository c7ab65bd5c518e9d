/*
 * Small helpers for library code: browser naming, error logging with request context, assembly
 * file time, query-string building and a per-session SQL debugging switch. The helpers that read
 * the request or session return null or false, or skip a part, when there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Galbenia.Logging;

namespace Galbenia.Web.Common
{
    internal static class InternalUtils
    {
        public static string GetBrowserNameVersion()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return null;
            }
            HttpBrowserCapabilities browser = context.Request.Browser;
            return browser.Browser + " " + browser.Version;
        }

        public static void LogError(string title, Exception ex, HttpRequest request, HttpSessionState session)
        {
            var sb = new StringBuilder(title);
            if (request != null)
            {
                // Url and IP are added only when a request is given, and the session id only when
                // a session is given.
                sb.Append(" Url=").Append(request.RawUrl).Append(" IP=").Append(WebUtils.GetIP());
            }
            if (session != null)
            {
                sb.Append(" SessionID=").Append(session.SessionID);
            }
            Log.Error(sb.ToString(), ex);
        }

        public static DateTime GetAssemblyModifiedTime(Assembly assembly)
        {
            // CodeBase is a file URI, and LocalPath turns it into the path whose last write time
            // is read.
            return File.GetLastWriteTime(new Uri(assembly.CodeBase).LocalPath);
        }

        /// <summary>
        /// "key=value&amp;..." with both parts URL-encoded, in the dictionary's order.
        /// </summary>
        public static string DictionaryToQueryString(IDictionary<string, object> dict)
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in dict)
            {
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                sb.Append(HttpUtility.UrlEncode(pair.Key)).Append('=');
                // Convert.ToString turns null into an empty value, so {a:1, b:null} gives
                // "a=1&b=".
                sb.Append(HttpUtility.UrlEncode(Convert.ToString(pair.Value)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Whether this session has asked for SQL debugging (session key InternalConsts.DebugSqlKey).
        /// </summary>
        public static bool IsDebuggingSql(HttpContext context)
        {
            if (context == null || context.Session == null)
            {
                return false;
            }
            // Equals with a boxed true matches only a stored bool true; a missing key or the
            // string "true" gives false.
            return Equals(context.Session[InternalConsts.DebugSqlKey], true);
        }
    }
}
