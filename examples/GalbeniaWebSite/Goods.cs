/*
 * Builds the goods grid's data: Initialize stores a GoodsDataSource, opened on the
 * GalbeniaWebSite.Db app setting, in the page context under "goods". DoQuery returns rows narrowed
 * by queryParams.Kind, and AddSummaryItems asks for the count of id, the sum of price and the
 * average of qty.
 */
using System.Configuration;
using System.Data;
using Galbenia.Web.Script;

namespace GalbeniaWebSite
{
    /// <summary>Controller of Goods.gspx: a grid on the MariaDB table goods (goods.sql), paged, sorted,
    /// filtered and summed through the pager's calls (GetPagerData, GetPagerSummary) its page makes.</summary>
    public class Goods : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["goods"] = new GoodsDataSource(ConfigurationManager.AppSettings["GalbeniaWebSite.Db"]);
        }
    }

    public class GoodsQuery
    {
        public string Kind { get; set; }
    }

    [System.Serializable]
    public class GoodsDataSource : DbPagerDataSource<GoodsQuery>, IPagerDataSummary
    {
        public GoodsDataSource(string connectionString) : base(connectionString) { }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // Kind goes in as a LIKE pattern as it stands, so % and _ in it act as wildcards; a
            // null or empty Kind becomes %, which matches every row whose kind is not NULL.
            dbHelper.AddParameter("kind", string.IsNullOrEmpty(queryParams.Kind) ? "%" : queryParams.Kind);
            return dbHelper.ExecuteSQL("SELECT id, name, kind, price, qty FROM goods WHERE kind LIKE @kind");
        }

        public void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("id", SummaryKind.Count);
            items.Add("price", SummaryKind.Sum);
            items.Add("qty", SummaryKind.Average);
        }
    }
}
