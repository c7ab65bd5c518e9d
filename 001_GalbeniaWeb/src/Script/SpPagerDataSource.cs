/*
 * Paged data sources run a summary query and a page query through a DbHelper that is opened and
 * disposed for each call. Subclasses supply DoSum, which returns summary data and the total row
 * count, and DoQuery, which returns one page. The summary result and count are cached together
 * until SetQueryParams or InvalidateCache clears the cache, and GetItemCount reads the count only
 * after the summary has been computed. The two derived classes store query parameters either as
 * the given hash object or converted to T.
 */
using System;
using System.Data;
using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 调用存储过程分页的数据来源。
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSourceBase : Galbenia.Web.Script.CustomDbPagerDataSource, IPagerDataSourceGetQueryParams
    {
        private IHashObject sumCache;
        private int itemCount;

        protected SpPagerDataSourceBase(String connectionString)
            : base(connectionString)
        {
        }

        protected IHashObject GetSumData()
        {
            if (sumCache == null)
            {
                using (DbHelper dbHelper = CreateDbHelper())
                {
                    // Fills itemCount through the out parameter together with the summary, so both
                    // stay in step with the same query.
                    sumCache = DoSum(dbHelper, out itemCount);
                }
            }

            return sumCache;
        }

        /// <summary>
        /// 子类在必要时重载，平时不用调用。
        /// </summary>
        public override void InvalidateCache()
        {
            sumCache = null;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // Clears the cached summary after the base call, so the next count or summary reflects
            // the new parameters.
            sumCache = null;
        }

        protected abstract IHashObject DoSum(DbHelper dbHelper, out int itemCount);

        protected abstract DataTable DoQuery(DbHelper dbHelper, int first, int count);

        public override int GetItemCount()
        {
            // Called only for its side effect of filling itemCount when the cache is empty.
            GetSumData();
            return itemCount;
        }

        public override Object GetItemList(int first, int count)
        {
            DataTable dt;
            using (DbHelper dbHelper = CreateDbHelper())
            {
                dt = InternalDoQuery(dbHelper, first, count);
            }
            // Converts every row of the returned page, since DoQuery already limited the rows to
            // the requested range.
            return DbHelper.DataTableToItemList(dt, 0, dt.Rows.Count);
        }

        protected internal virtual DataTable InternalDoQuery(DbHelper dbHelper, int first, int count)
        {
            return DoQuery(dbHelper, first, count);
        }

        public abstract Object GetQueryParams();
    }

    /// <summary>
    /// 用存储过程实现分页的数据源。
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSource : SpPagerDataSourceBase
    {
        /// <summary>
        /// 查询参数。
        /// </summary>
        protected IHashObject queryParams;

        protected SpPagerDataSource(String connectionString)
            : base(connectionString)
        {
            queryParams = new HashObject();
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.queryParams = queryParams;
        }

        public override void SetFilter(DataFilter filter)
        {
            base.SetFilter(filter);
            // A new filter changes the totals, so the cached summary is dropped.
            base.InvalidateCache();
        }

        public override Object GetQueryParams()
        {
            return queryParams;
        }
    }

    // 这个类必须带类型，否则不能够序列化到 ViewState 中。
    [Serializable]
    public abstract class SpPagerDataSource<T> : SpPagerDataSourceBase
        where T : new()
    {
        /// <summary>
        /// 查询参数。
        /// </summary>
        protected T queryParams;

        protected SpPagerDataSource(String connectionString)
            : base(connectionString)
        {
            // For a reference type, default(T) is null, so a new T is created; a value type keeps
            // its default value.
            queryParams = default(T) == null ? new T() : default(T);
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.queryParams = ConvertToType<T>(queryParams);
        }

        public override Object GetQueryParams()
        {
            return queryParams;
        }
    }
}
