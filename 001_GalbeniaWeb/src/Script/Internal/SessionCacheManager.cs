using System.Data;
using System.Diagnostics;
using System.Web;
using Galbenia.Configuration;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// The paged sources' query results, kept per session and pager out of the session state:
    /// in memcached when the appSetting "SessionCache.UseMemcached" is true, else in files under
    /// "SessionCache.Path" (default data/cache); "SessionCache.Debug" logs each step. A table's
    /// sort and filter are kept beside it (DataTableCache's table info).
    /// </summary>
    internal static class SessionCacheManager
    {
        private static readonly DataTableCache cache = new DataTableCache(
            AppSettings.GetBool("SessionCache.UseMemcached"), AppSettings.GetString("SessionCache.Path"), AppSettings.GetBool("SessionCache.Debug"));

        public static void Add(string sessionID, string itemID, DataTable table)
        {
            cache.Write(sessionID, itemID, table, Stopwatch.StartNew());
            DataTableCache.InitCacheInfo(table);
        }

        /// <summary>The cached table with its sort and filter, or null.</summary>
        public static object Get(string sessionID, string itemID)
        {
            if (!cache.Exists(sessionID, itemID))
            {
                return null;
            }
            DataTable table = cache.Read(sessionID, itemID, Stopwatch.StartNew());
            if (table != null)
            {
                table.TableName = sessionID + "_" + itemID;
                DataTableCache.DealCacheTable(table, table.TableName);
            }
            return table;
        }

        public static void Remove(string sessionID, string itemID)
        {
            if (sessionID != null)
            {
                cache.Remove(sessionID, itemID);
            }
        }

        /// <summary>Records the view's current sort and filter.</summary>
        public static void UpdateTableInfo(DataTable table)
        {
            DataTableCache.InitCacheInfo(table);
        }

        /// <summary>Puts the recorded sort and filter back on the view.</summary>
        public static void ResetTableInfo(DataTable table)
        {
            DataTableCache.DealCacheTable(table, table.TableName);
        }

        public static void UpdateCacheInfo(DataTable table)
        {
            DataTableCache.InitCacheInfo(table);
        }

        /// <summary>Stores the changed table again for the current session.</summary>
        public static void UpdateTableCache(string itemID, DataTable table)
        {
            Add(HttpContext.Current.Session.SessionID, itemID, table);
        }
    }
}
