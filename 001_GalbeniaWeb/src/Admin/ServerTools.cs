/*
 * Collects server, configuration and logging diagnostics for an admin page, and offers web methods
 * that describe a Cuid value. Initialize fills one HashObject by calling BindVersionDate, reading
 * app settings and log queue state, then calling AddSessionState and TestHash. It stores that
 * object in Context["serverSettings"], next to the rewritten site id, Hi, Info and HiMode values.
 * The two web methods either make a new Cuid or parse one from text. Both then pass it to the
 * private GetCuidInfo2(ulong), which adds decimal, binary and timing fields.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using Galbenia.Configuration;
using Galbenia.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using MySql.Data.MySqlClient;

namespace Galbenia.Web.Admin
{
    public class ServerTools : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Only the first and last '_' segments are kept. For example "A_B_C" becomes
            // "A_部署路径_IPList_C". An id with no underscore gives one segment, so "X" becomes
            // "X_部署路径_IPList_X".
            var idParts = Cuid.SiteId.Split('_');
            var siteId = string.Concat(idParts[0], "_部署路径_IPList_", idParts[idParts.Length - 1]);
            Context["SiteId"] = siteId;
            Context["Hi"] = Cuid.Hi;
            // Info is rewritten so that each occurrence of the real SiteId shows the rewritten id
            // stored in Context["SiteId"].
            Context["Info"] = Cuid.Info.Replace(Cuid.SiteId, siteId);
            // Only Custom gets its own label; any other mode is shown as "CuidHiMode.Galbenia".
            Context["HiMode"] = (Cuid.HiMode == CuidHiMode.Custom ? "CuidHiMode.Custom" : "CuidHiMode.Galbenia");
            var data = new HashObject();
            BindVersionDate(data);
            data["defaultEncodingName"] = GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
            data["globalization"] = string.Format("RequestEncoding={0},ResponseEncoding={1}", 
                Request.ContentEncoding.EncodingName, Context.Response.ContentEncoding.EncodingName);

            // string.Format turns a missing (null) setting into an empty string, so the shown
            // value is then just ";".
            data["DbHelper.ConnectionCharset"] = string.Format("{0};", AppSettings.GetString("DbHelper.ConnectionCharset"));

            data["enableDebugJs"] = GalbeniaWebSection.ApplicationSettings.EnableDebugJs;

            data["LogMoudle"] = string.Format("LogEnabled={0},LogModuleStarted={1},LogDbEnabled={2},HasISqlLogFilter={3}",
                                              LogQueue.LogEnabled, LogQueue.LogModuleStarted, LogQueue.LogDbEnabled, SqlLogManager.FilterProvider != null);
            data["LogSave"] = string.Format("LogSql={0}, LogWeblog={1}, LogTransaction={2}, GalbeniaLogToDB={3}, SaveResourceLog={4}, SaveSqlStack={5}, SaveDebugSql={6},SaveClientLog={7}",
                                            AppSettings.GetBool("LogModule.LogSql"),
                                            AppSettings.GetBool("LogModule.LogWeblog"),
                                            AppSettings.GetBool("LogModule.LogTransaction"),
                                            AppSettings.GetBool("LogModule.GalbeniaLogToDB"),
                                            AppSettings.GetBool("LogModule.SaveResourceLog"),
                                            AppSettings.GetBool("LogModule.SaveSqlStack"),
                                            AppSettings.GetBool("LogModule.SaveDebugSql"),
                                            AppSettings.GetBool("LogModule.SaveClientLog"));

            // This is the number of entries waiting in the log queue at the moment the page is
            // built.
            data["QueueCount"] = LogQueue.Queue.Count;
            // Formatting with "{0}" shows a null setting as an empty string instead of failing.
            data["LogManagerType"] = string.Format("{0}", AppSettings.GetString("LogModule.LogManagerType"));
            data["WebLogManagerType"] = string.Format("{0}", AppSettings.GetString("LogModule.WebLogManagerType"));
            data["BatchInsertCount"] = string.Format("{0}", AppSettings.GetInt("LogModule.BatchInsertCount"));

            data["UsageTracking"] = string.Format("{0}", AppSettings.GetBool("DbHelper.UsageTracking"));
            data["ConfigStoreProviderType"] = string.Format("{0}", AppSettings.GetString("Galbenia.ConfigStoreProviderType"));

            data["LogSqlElapsedThreshold"] = AppSettings.GetInt("LogModule.LogSqlElapsedThreshold");
            AddSessionState(data);

            TestHash(data);
            Context["serverSettings"] = data;
        }

        void AddSessionState(IHashObject data)
        {
            // GetSection returns null when no sessionState section can be resolved; the literal
            // text "null" is then stored.
            SessionStateSection section = (SessionStateSection)ConfigurationManager.GetSection("system.web/sessionState");
            string state = "null";
            if (section != null)
            {
                state = string.Format("Mode={0},CustomProvider={1}", section.Mode, section.CustomProvider);
            }
            data["SessionState"] = state;
        }

        void BindVersionDate(IHashObject data)
        {
            var asm = this.GetType().Assembly;
            var name = asm.GetName();
            // CodeBase is a file URI, and LocalPath turns it into the disk path that
            // FileVersionInfo needs.
            string asmPath = new Uri(name.CodeBase).LocalPath;
            DateTime asmModifiedTime = InternalUtils.GetAssemblyModifiedTime(asm);
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asmPath);

            // The same steps are repeated for the assembly that holds MySqlHelper. Only its file
            // version is used, appended after "--".
            var asm2 = typeof(MySqlHelper).Assembly;
            var name2 = asm2.GetName();
            string asmPath2 = new Uri(name2.CodeBase).LocalPath;
            DateTime asmModifiedTime2 = InternalUtils.GetAssemblyModifiedTime(asm2);
            FileVersionInfo versionInfo2 = FileVersionInfo.GetVersionInfo(asmPath2);
            data["GalbeniaWeb-ModifiedTime"] = string.Format("Galbenia.Web.dll最后修改时间：{0},文件版本：{1}--{2}", asmModifiedTime, versionInfo.FileVersion, versionInfo2.FileVersion);
        }

        void TestHash(IHashObject data)
        {
            // Builds a key from the controller name plus the request parameters, and hashes it
            // into PageId.
            string requestParams = null;
            if (Request != null)
            {
                // Parsed RequestParams are preferred. Otherwise the raw query string and form body
                // are joined with no separator between them.
                IDictionary<string, object> dict = Context.RequestParams;
                if (dict != null)
                {
                    requestParams = InternalUtils.DictionaryToQueryString(dict);
                }
                else
                {
                    requestParams = Context.Request.QueryString.ToString() + Context.Request.Form.ToString();
                }
                if (!string.IsNullOrEmpty(requestParams))
                {
                    // A non-empty parameter string gets a leading '?'. For example "a=1" becomes
                    // "?a=1" and then "Ctrl?a=1".
                    requestParams = '?' + requestParams;
                }
            }
            // When Request is null, requestParams is still null, so the key is just the controller
            // name.
            requestParams = Context.PageInfo.GspxControllerName + requestParams;
            data["Is64BitSystem"] = Environment.Is64BitOperatingSystem;
            data["Is64BitProcess"] = Environment.Is64BitProcess;
            data["Net"] = Environment.Version.ToString();
            data["postfix"] = requestParams;
            data["PageId"] = StringUtils.GetHashCode(requestParams);
            data["hashTest1"] = string.Format("hash({0})={1}", Context.PageInfo.GspxControllerName, StringUtils.GetHashCode(Context.PageInfo.GspxControllerName));
            // This compares the hash from StringUtils.GetHashCode with the runtime's
            // string.GetHashCode (shown in hex) for the same fixed text. The runtime value is not
            // guaranteed to be the same across runtimes or platforms, which is why the bitness and
            // version are recorded above.
            data["Beefun.ErpLogin1"] = StringUtils.GetHashCode("Beefun.ErpLogin");
            data["Beefun.ErpLogin2"] = "Beefun.ErpLogin".GetHashCode().ToString("x");
        }

        IHashObject GetCuidInfo2(ulong cuid)
        {
            var data = Cuid.GetCuidInfo(cuid);
            data["cuid"] = cuid.ToString();
            // The cast keeps the 64 bits as they are. Base-2 output is padded to 64 digits, so 5
            // becomes 61 zeros followed by "101".
            data["cuid2"] = Convert.ToString((long)cuid, 2).PadLeft(64, '0');
            data["timeToFirst"] = Cuid.TimeToFirst;
            return data;
        }

        [WebMethod]
        public IHashObject GetCuidInfo()
        {
            ulong cuid = Cuid.NewCuid();
            return GetCuidInfo2(cuid);
        }

        [WebMethod]
        public IHashObject GetCuidInfo2(string cuidStr)
        {
            ulong cuid;
            // TryParse fails on null, empty, signed-negative, non-digit or out-of-range text, and
            // each failure throws.
            if (!ulong.TryParse(cuidStr, out cuid))
            {
                throw new Exception("Cuid格式不正确");
            }
            return GetCuidInfo2(cuid);
        }
    }
}
