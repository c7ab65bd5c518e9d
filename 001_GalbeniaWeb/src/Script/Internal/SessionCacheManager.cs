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

        /// <summary>
        /// The stores get the table's name (sessionID + "_" + itemID) as their item id, so their
        /// table info ("ti_" + item id) is the one the paged sources keep under "ti_" + table name.
        /// </summary>
        private static string GetTableItemID(string sessionID, string itemID)
        {
            return sessionID + "_" + itemID;
        }

        /// <summary>Writes the table; its info keeps the view's sort and filter, and no stale chunk count.</summary>
        public static void Add(string sessionID, string itemID, DataTable table)
        {
            table.TableName = GetTableItemID(sessionID, itemID);
            cache.Write(sessionID, table.TableName, table, Stopwatch.StartNew());
            DataTableCache.RemoveTableInfo(table.TableName);
            DataTableCache.InitCacheInfo(table);
        }

        /// <summary>The cached table with its sort and filter, or null.</summary>
        public static object Get(string sessionID, string itemID)
        {
            string id = GetTableItemID(sessionID, itemID);
            if (!cache.Exists(sessionID, id))
            {
                return null;
            }
            DataTable table = cache.Read(sessionID, id, Stopwatch.StartNew());
            if (table != null)
            {
                table.TableName = id;
                DataTableCache.DealCacheTable(table, id);
            }
            return table;
        }

        public static void Remove(string sessionID, string itemID)
        {
            if (sessionID != null)
            {
                cache.Remove(sessionID, GetTableItemID(sessionID, itemID));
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

        /// <summary>Stores the changed table again for the current session; null (nothing cached) is left.</summary>
        public static void UpdateTableCache(string itemID, DataTable table)
        {
            if (table != null)
            {
                Add(HttpContext.Current.Session.SessionID, itemID, table);
            }
        }
    }
}
