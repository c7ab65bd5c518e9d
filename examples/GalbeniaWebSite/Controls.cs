/*
 * Fills the page context for Controls.gspx with five sample goods wrapped in a pager source,
 * today's date, a bar series and a chart data source. GoodsSource hands the pager slices of the
 * in-memory list, and SalesData builds its table each time it is asked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Charts;

namespace GalbeniaWebSite
{
    /// <summary>Controller of Controls.gspx: the goods its list, grid and report show, and the sales its charts draw.</summary>
    public class Controls : Page
    {
        /// <summary>The monthly sales the Chart tag's image draws.</summary>
        [Serializable]
        public class SalesData : ChartDataSourceBase
        {
            public override DataTable GetData()
            {
                DataTable table = new DataTable();
                table.Columns.Add("month", typeof(string));
                table.Columns.Add("amount", typeof(decimal)).Caption = "销售额";
                foreach (int month in new[] { 1, 2, 3, 4 })
                {
                    // The amount is 1000 + month × 250, so month 1 gives 1250 and month 4 gives
                    // 2000, the same figures as the Series data.
                    table.Rows.Add(month + "月", 1000m + month * 250m);
                }
                return table;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            List<IHashObject> goods = new List<IHashObject>();
            string[] names = { "苹果", "梨", "香蕉", "橙子", "葡萄" };
            for (int i = 0; i < names.Length; i++)
            {
                // Price is 3.5 + i, running from 3.5 to 7.5. onSale is true for even i (苹果, 香蕉,
                // 葡萄). qty runs from 0 to 40 in steps of 10.
                goods.Add(new HashObject { { "name", names[i] }, { "unit", "千克" }, { "price", 3.5m + i }, { "onSale", i % 2 == 0 }, { "qty", i * 10 } });
            }
            Context["Goods"] = new GoodsSource(goods);
            Context["Today"] = DateTime.Today.ToString("yyyy-MM-dd");
            Context["Series"] = new object[] { new HashObject { { "name", "销售额" }, { "type", "bar" }, { "data", new[] { 1250, 1500, 1750, 2000 } } } };
            Context["SalesChart"] = new SalesData();
        }

        /// <summary>The goods page by page, for the list's pager.</summary>
        [Serializable]
        public class GoodsSource : PagerDataSource, IEnumerable<IHashObject>
        {
            private readonly List<IHashObject> rows;

            public GoodsSource(List<IHashObject> rows)
            {
                this.rows = rows;
            }

            public override object GetItemList(int first, int count)
            {
                // A negative count means the rest of the list. With 5 rows, first 3 and count 10
                // give 2 rows, and first 5 gives none. first must lie between 0 and Count, or
                // GetRange throws.
                return rows.GetRange(first, Math.Max(0, Math.Min(count < 0 ? rows.Count : count, rows.Count - first)));
            }

            public override int GetItemCount()
            {
                return rows.Count;
            }

            /// <summary>
            /// Nothing is cached; rows is read directly each time.
            /// </summary>
            public override void InvalidateCache()
            {
            }

            public IEnumerator<IHashObject> GetEnumerator()
            {
                // Enumerates every row, ignoring paging.
                return rows.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
