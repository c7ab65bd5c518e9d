/*
 * Answers the client pagers' Ajax calls for the current session. The calls that read pages, query
 * state, summaries, size and preload items look up the PagerInfo stored under "pi_" + pagerId and
 * pass their arguments on to it unchanged. Row edits and invalidation go straight to DbPagerInfo's
 * static cache methods, with the session and pager id. Every web method enables session state,
 * because each one reads HttpContext.Current.Session.
 */
using System.Web;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The pagers' Ajax calls, which every page's controller answers for the pagers its page keeps
    /// in the session (PagerBase, "pi_" + pager id): pages, query state, summaries, the real size,
    /// preloaded items, and rows added, changed or deleted in the cached data.
    /// </summary>
    public partial class Controller
    {
        /// <summary>
        /// Looks in the current request's session; a missing session or an expired pager throws
        /// instead of returning null.
        /// </summary>
        private static PagerInfo GetPagerInfo(string pagerId)
        {
            return GetPagerInfo(HttpContext.Current.Session, pagerId);
        }

        [WebMethod(EnableSession = true)]
        public object GetPagerData(string pagerId, IHashObject queryParams, DataOrder[] orders, DataFilter filter, int first, int count)
        {
            return GetPagerInfo(pagerId).GetPagerData(queryParams, orders, filter, first, count);
        }

        [WebMethod(EnableSession = true)]
        public object SetPagerQueryState(string pagerId, object state, IHashObject queryParams, bool getData, int first, int count, DataFilter filter)
        {
            return GetPagerInfo(pagerId).SetQueryState(state, queryParams, getData, first, count, filter);
        }

        [WebMethod(EnableSession = true)]
        public object GetPagerSummary(string pagerId)
        {
            return GetPagerInfo(pagerId).GetPagerSummary();
        }

        [WebMethod(EnableSession = true)]
        public int GetRealPagerSize(string pagerId)
        {
            return GetPagerInfo(pagerId).GetRealPagerSize();
        }

        [WebMethod(EnableSession = true)]
        public object GetPagerPreloadItems(string pagerId, string fields)
        {
            return GetPagerInfo(pagerId).GetPagerPreloadItems(fields);
        }

        [WebMethod(EnableSession = true)]
        public void AddPagerRow(string pagerId, HashObject data, int index)
        {
            // A negative index appends the row to the cached data; zero or more is handed to the
            // insert as its position, so index 0 goes before the first row.
            if (index < 0)
                DbPagerInfo.AddRowToPagerDataSourceCache(HttpContext.Current.Session, pagerId, data);
            else
                DbPagerInfo.InsertRowToPagerDataSourceCache(HttpContext.Current.Session, pagerId, data, index);
        }

        [WebMethod(EnableSession = true)]
        public void ModifyPagerRow(string pagerId, string[] keyFields, HashObject data)
        {
            // Exactly one key field uses the single-name overload; an empty array or two or more
            // fields take the array overload.
            if (keyFields.Length == 1)
                DbPagerInfo.ModifyRowInPagerDataSourceCache(HttpContext.Current.Session, pagerId, keyFields[0], data);
            else
                DbPagerInfo.ModifyRowInPagerDataSourceCache(HttpContext.Current.Session, pagerId, keyFields, data);
        }

        [WebMethod(EnableSession = true)]
        public void DeletePagerRow(string pagerId, string[] keyFields, HashObject data)
        {
            DbPagerInfo.DeleteRowInPagerDataSourceCache(HttpContext.Current.Session, pagerId, keyFields, data);
        }

        /// <summary>Drops the pager's cached data; with a key field, the index of that row in the new data.</summary>
        [WebMethod(EnableSession = true)]
        public int InvalidatePager(string pagerId, string keyField, string keyValue)
        {
            // With no key field the whole cache is dropped, and -1 tells the caller there is no
            // row index to report.
            if (string.IsNullOrEmpty(keyField))
            {
                DbPagerInfo.InvalidatePagerDataSourceCache(HttpContext.Current.Session, pagerId);
                return -1;
            }
            return DbPagerInfo.InvalidatePagerDataSourceCache(HttpContext.Current.Session, pagerId, keyField, keyValue);
        }
    }
}
