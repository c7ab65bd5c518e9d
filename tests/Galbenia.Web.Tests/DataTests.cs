/*
 * Runs the framework's data layer against the fixture's MariaDB: entity mapping, the SQL execute
 * hook, and pager data sources driven the way a browser drives them. RenderPager renders a
 * one-pager page in a session, and the pager registers itself there under a "pi_" key. Call then
 * posts the GridPage controller's web methods with that pager id in the same session. The server
 * answers from a table it cached for that session, in files or memcached as UseStore chose. The
 * data sources cover SQL with summaries, a large sequence, stored procedures, subtotals and a
 * tree, all over the goods rows from the fixture's Schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using Galbenia.Web.Handlers;
using Galbenia.Web.ORM;
using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>A page's controller: it answers its pagers' Ajax calls.</summary>
    public class GridPage : Page
    {
    }

    /// <summary>
    /// Bound from the queryParams object a pager call sends. A null Kind means every kind.
    /// </summary>
    public class GoodsQuery
    {
        public string Kind { get; set; }
    }

    /// <summary>The goods of one kind (all by default), with the grid's summaries.</summary>
    [Serializable]
    public class GoodsSource : DbPagerDataSource<GoodsQuery>, IPagerDataSummary
    {
        public GoodsSource(string connectionString) : base(connectionString) { }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // A null Kind becomes "%", so LIKE matches every row.
            dbHelper.AddParameter("kind", queryParams.Kind ?? "%");
            return dbHelper.ExecuteSQL("SELECT id, name, kind, price, qty, day, pid FROM goods WHERE kind LIKE @kind");
        }

        public void AddSummaryItems(SummaryItemCollection items)
        {
            // Count of id, sum of price, average of qty, latest day and smallest pid. These are
            // worked out over the rows left after the pager's filter, as the summary test checks.
            items.Add("id", SummaryKind.Count);
            items.Add("price", SummaryKind.Sum);
            items.Add("qty", SummaryKind.Average);
            items.Add("day", SummaryKind.Max);
            items.Add("pid", SummaryKind.Min);
        }
    }

    /// <summary>n rows of 100 characters (queryParams "n", 5 by default).</summary>
    [Serializable]
    public class SeqSource : DbPagerDataSource
    {
        public SeqSource(string connectionString) : base(connectionString) { }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // "n" defaults to 5, so the first render caches five rows. seq_1_to_100000 is
            // MariaDB's sequence-engine table of numbers.
            dbHelper.AddParameter("n", queryParams.GetValue<int>("n", 5));
            return dbHelper.ExecuteSQL("SELECT seq AS id, REPEAT('x', 100) AS txt FROM seq_1_to_100000 LIMIT @n");
        }
    }

    [Serializable]
    public class SpGoods : SpPagerDataSource
    {
        public SpGoods(string connectionString) : base(connectionString) { }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            // goods_sum returns one row. Its cnt (6 for the fixture's rows) becomes the item
            // count, and the whole row is returned as the summary.
            DataTable sum = dbHelper.ExecuteSQL("CALL goods_sum()");
            itemCount = Convert.ToInt32(sum.Rows[0]["cnt"]);
            return DbHelper.DataRowToObject(sum.Rows[0]);
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // first is a zero-based offset passed to LIMIT p_first, p_count, e.g. first 2 and
            // count 2 give ids 3 and 4.
            dbHelper.AddParameter("first", first);
            dbHelper.AddParameter("count", count);
            return dbHelper.ExecuteSQL("CALL goods_page(@first, @count)");
        }
    }

    [Serializable]
    public class KindSubtotals : DbPagerDataSource
    {
        public KindSubtotals(string connectionString) : base(connectionString)
        {
            // Groups by kind and adds a price subtotal row after each group. The rows come back
            // grouped even though the query orders them by id, which mixes the kinds.
            SetSubtotal(new List<string> { "kind" }, new List<string> { "price" });
        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            return dbHelper.ExecuteSQL("SELECT kind, name, price FROM goods ORDER BY id");
        }
    }

    [Serializable]
    public class GoodsTree : DbTreeGridDataSource<GoodsQuery>
    {
        /// <summary>
        /// id is the key, pid the parent field and 0 the parent value of roots, so ids 1 and 3 are
        /// the roots here.
        /// </summary>
        public GoodsTree(string connectionString) : base(connectionString, "id", "pid", 0) { }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            return dbHelper.ExecuteSQL("SELECT id, name, pid, price FROM goods ORDER BY id");
        }
    }

    /// <summary>
    /// The table name and the item_name column are mapped by attributes; the other properties match
    /// columns by name.
    /// </summary>
    [Table("Shop_Item")]
    public class ShopItem
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Field("item_name")]
        public string Name { get; set; }
        public decimal Price { get; set; }
        public DateTime Made { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Never written: after a round trip through the table, Note reads back null.
        /// </summary>
        [DbIgnore]
        public string Note { get; set; }
        // Relations are no columns of the table.
        [OneToOne("kind_id")]
        public ShopKind Kind { get; set; }
        /// <summary>
        /// Like Kind, a relation that is never read as a column.
        /// </summary>
        [OneToMany("Id")]
        public List<ShopKind> Kinds { get; set; }
    }

    public class ShopKind
    {
        [PrimaryKey]
        public int Id { get; set; }
    }

    [Collection("data")]
    public class DataTests
    {
        /// <summary>
        /// Shared by all tests through Interlocked, so session ids run "gs1", "gs2" and so on
        /// without repeats.
        /// </summary>
        private static int sessions;
        private readonly DataServers servers;

        public DataTests(DataServers servers)
        {
            this.servers = servers;
            // The cache is a static field, so every test starts on the file store. The memcached
            // test switches only for itself.
            UseStore(false);
        }

        /// <summary>The session table cache over files (in the test folder) or memcached.</summary>
        private void UseStore(bool memcached)
        {
            // Sets SessionCacheManager's static cache to a new DataTableCache(memcached,
            // CachePath, false), by reflection.
            Assembly web = typeof(Page).Assembly;
            object cache = Activator.CreateInstance(web.GetType("Galbenia.Web.Script.Internal.DataTableCache"), memcached, CachePath, false);
            web.GetType("Galbenia.Web.Script.Internal.SessionCacheManager").GetField("cache", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, cache);
        }

        /// <summary>
        /// A pager's table is saved here as "&lt;session&gt;/&lt;session&gt;_&lt;pagerId&gt;.dat"
        /// when files are used.
        /// </summary>
        private string CachePath { get { return Path.Combine(servers.Dir, "cache"); } }

        private static HttpSessionStateContainer NewSession()
        {
            return new HttpSessionStateContainer("gs" + Interlocked.Increment(ref sessions), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        /// <summary>A page with a pager on the data source, rendered in the session; the pager's id.</summary>
        private static string RenderPager(HttpSessionStateContainer session, IPagerDataSource dataSource)
        {
            // The page is rendered as HTML, with the session attached before the script runs.
            var context = new HttpContext(new AjaxTests.Request("/Grid.gspx", "", "", new StringWriter(), "text/html"));
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            var scriptContext = new ScriptContext(context, new PageInfo("Grid.gspx"));
            scriptContext["ds"] = dataSource;
            var script = Galbenia.Web.Script.Internal.TagScript.Parse(new StringReader("<c:Page xmlns:c=\"Galbenia.Content\" xmlns:u=\"Galbenia.UI\">"
                + "<u:Pager ID=\"grid\" DataSource=\"${ds}\"/></c:Page>"), "Grid.gspx");
            // Current must be set while the pager renders and stores itself in the session.
            HttpContext.Current = context;
            try
            {
                script.Run(scriptContext, new HtmlTextWriter(new StringBuilder(), false));
            }
            finally
            {
                HttpContext.Current = null;
            }
            // The pager's session key is "pi_" followed by its id, and the id is returned. No such
            // key means the render stored no pager.
            foreach (string key in session)
            {
                if (key.StartsWith("pi_")) return key.Substring(3);
            }
            throw new InvalidOperationException("no pager in the session");
        }

        /// <summary>A pager call as the client makes it: the page controller's web method with a JSON body.</summary>
        private static JToken Call(HttpSessionStateContainer session, string method, object args)
        {
            var output = new StringWriter();
            var request = new AjaxTests.Request("/Galbenia.Web.Tests/Galbenia.Web.Tests.GridPage.ajax", "/" + method,
                Newtonsoft.Json.JsonConvert.SerializeObject(args), output);
            var context = new HttpContext(request);
            HttpContext.Current = context;
            try
            {
                IHttpHandler handler = new AjaxHandlerFactory().GetHandler(context, "POST", context.Request.Url.ToString(), null);
                // Asserted, because the pager's state lives in the session this call attaches.
                Assert.IsAssignableFrom<IRequiresSessionState>(handler);
                SessionStateUtility.AddHttpSessionStateToContext(context, session);
                ((IHttpAsyncHandler)handler).EndProcessRequest(((IHttpAsyncHandler)handler).BeginProcessRequest(context, null, null));
                context.Response.Flush();
                // A status other than 200 fails the test with the response body as its message.
                Assert.True(context.Response.StatusCode == 200, output.ToString());
                return JObject.Parse(output.ToString())["result"];
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static JToken Page(HttpSessionStateContainer session, string pagerId, object queryParams, int first, int count, object orders = null, object filter = null)
        {
            // first is a zero-based row index and count the number of rows. orders is a list of
            // {DataField, Desc}, and null arguments leave the cached query in place.
            return Call(session, "GetPagerData", new { pagerId, queryParams, orders, filter, first, count });
        }

        /// <summary>One column of a page of rows ({fields, rows}).</summary>
        private static List<string> Column(JToken page, string field)
        {
            // Finds the field's position in "fields", then takes that position from each row.
            int index = ((JArray)page["itemList"]["fields"]).ToObject<List<string>>().IndexOf(field);
            var values = new List<string>();
            foreach (JToken row in page["itemList"]["rows"]) values.Add((string)row[index]);
            return values;
        }

        [Fact]
        public void EntityRoundTrip()
        {
            using (var db = new DbHelper(servers.ConnectionString))
            {
                var entity = new DbEntity(db);
                var made = new DateTime(2026, 3, 4, 5, 6, 7);
                // Insert reports one row. Note is given but not stored.
                Assert.Equal(1, entity.Insert(new ShopItem { Id = 1, Name = "乌龙", Price = 8.5m, Made = made, Active = true, Note = "x" }));
                entity.BatchInsert(new List<ShopItem> { new ShopItem { Id = 2, Name = "普洱", Price = 1m, Made = made }, new ShopItem { Id = 3, Name = "毛尖", Price = 3m, Made = made } });
                Assert.Equal(1, entity.Update(new ShopItem { Id = 2, Name = "熟普", Price = 2.25m, Made = made, Active = true }, "id"));

                // 普洱's price was updated from 1 to 2.25, so all three rows now pass price > 2:
                // 8.5, 2.25 and 3.
                IList<ShopItem> items = entity.Select<ShopItem>("SELECT * FROM shop_item WHERE price > @p ORDER BY id", new HashObject { { "p", 2 } });
                Assert.Equal(new[] { 1, 2, 3 }, new[] { items[0].Id, items[1].Id, items[2].Id });
                Assert.Equal("乌龙", items[0].Name);
                Assert.Equal(made, items[0].Made);
                Assert.True(items[0].Active);
                Assert.Null(items[0].Note);
                ShopItem second = entity.SelectFirst<ShopItem>("SELECT * FROM shop_item WHERE id = 2");
                Assert.Equal("熟普", second.Name);
                Assert.Equal(2.25m, second.Price);
                // No matching row gives null.
                Assert.Null(entity.SelectFirst<ShopItem>("SELECT * FROM shop_item WHERE id = 9"));
            }
        }

        private sealed class SqlWatch : Galbenia.Web.Common.ISqlExecute
        {
            internal readonly List<string> Seen = new List<string>();
            /// <summary>
            /// Check runs before a command with its SQL, and After runs once it ends, with its
            /// status and whether an exception came.
            /// </summary>
            public void Check(Galbenia.Web.Common.SqlExecuteItem item) { Seen.Add("check " + item.Sql); }
            public void After(Galbenia.Web.Common.SqlExecuteItem item) { Seen.Add("after " + item.Status + " " + (item.Exception != null)); }
        }

        [Fact]
        public void SqlExecuteHookSeesEachCommand()
        {
            var watch = new SqlWatch();
            Galbenia.Web.Common.SqlLogManager.RegisterSqlExecute(watch);
            try
            {
                using (var db = new DbHelper(servers.ConnectionString))
                {
                    db.ExecuteSQL("SELECT 1");
                    Assert.ThrowsAny<Exception>(() => db.ExecuteNonQuerySQL("UPDATE nowhere SET x = 1"));
                }
            }
            finally
            {
                // Clears the hook so later tests run without it.
                Galbenia.Web.Common.SqlLogManager.SqlExecuteProvider = null;
            }
            // The SELECT ends with status True and no exception. The failing UPDATE ends with
            // False and an exception.
            Assert.Equal(new[] { "check SELECT 1", "after True False", "check UPDATE nowhere SET x = 1", "after False True" }, watch.Seen);
        }

        [Fact]
        public void GridPageWithSortFilterAndSummaryThroughPagerCalls()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new GoodsSource(servers.ConnectionString));
            // Kind "茶" gives rows 1, 2 and 5. The Range filter "15" leaves 绿茶 (20.00) and 白茶
            // (40.00), and sorting by price descending puts 白茶 first. So page 0 of size 1 is 白茶,
            // out of 2.
            JToken page = Page(session, pagerId, new { Kind = "茶" }, 0, 1, new[] { new { DataField = "price", Desc = true } },
                new { DataField = "price", FilterType = "Range", Value = "15" });
            Assert.Equal(2, (int)page["itemCount"]);
            Assert.Equal(new[] { "白茶" }, Column(page, "name"));

            // The next page comes from the cached table, with its sort and filter.
            page = Page(session, pagerId, null, 1, 1);
            Assert.Equal(2, (int)page["itemCount"]);
            Assert.Equal(new[] { "绿茶" }, Column(page, "name"));
            // The file store keeps the table under the session's folder, named session_pagerId.
            Assert.True(File.Exists(Path.Combine(CachePath, session.SessionID, session.SessionID + "_" + pagerId + ".dat")));

            JToken summary = Call(session, "GetPagerSummary", new { pagerId });
            // Over the two filtered rows: count 2, price 20 + 40 = 60, qty (4 + 1) / 2 = 2.5,
            // smallest pid 1.
            Assert.Equal(2, (int)summary["id"]);
            Assert.Equal(60m, (decimal)summary["price"]);
            Assert.Equal(2.5m, (decimal)summary["qty"]);
            Assert.NotNull((string)summary["day"]);
            Assert.Equal(1, (int)summary["pid"]);

            // Restoring a query state applies the filter it brings.
            page = Call(session, "SetPagerQueryState", new { pagerId, state = (object)null, queryParams = (object)null, getData = true, first = 0, count = 10,
                filter = new { DataField = "price", FilterType = "Range", Value = "30" } });
            // Range "30" leaves only 白茶 at 40.00.
            Assert.Equal(new[] { "白茶" }, Column(page, "name"));
        }

        [Fact]
        public void GridAsSortedAndFilteredExportedToExcel()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new GoodsSource(servers.ConnectionString));
            // Sorting the drinks by ascending price gives 可乐 5.00, 果汁 12.00 and 咖啡 30.25. This
            // call leaves that query on the pager for the export to reuse.
            Page(session, pagerId, new { Kind = "饮料" }, 0, 1, new[] { new { DataField = "price", Desc = false } });
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new { reportName = "商品", detailPagerId = pagerId,
                detailFields = new object[] { new { name = "名称", dataField = "name" }, new { name = "单价", dataField = "price", columnType = "Number", decimalDigits = 1 } } });
            // Posted as a url-encoded form field "data", the way the export page receives it.
            var request = new AjaxTests.Request("/_Sys/UI/Report/Export.gspx", "", "data=" + HttpUtility.UrlEncode(ExportTests.Escape(json)),
                new StringWriter(), "application/x-www-form-urlencoded");
            var context = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            var pageInfo = new PageInfo("_Sys/UI/Report/Export.gspx");
            var script = Galbenia.Web.Script.Internal.TagScript.Load(pageInfo);
            HttpContext.Current = context;
            try
            {
                GspxHandler.Render(context, pageInfo, script);
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = null;
            }
            // The workbook is binary, so it is read back from the raw bytes the request collected.
            request.Sent.Position = 0;
            ISheet sheet = WorkbookFactory.Create(request.Sent).GetSheetAt(0);
            // The three drinks fill rows 2 to 4 in sorted order, and 咖啡's 30.25 is written as
            // 30.3. No row 5 means nothing beyond them was written.
            Assert.Equal("可乐", sheet.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal("咖啡", sheet.GetRow(4).GetCell(0).StringCellValue);
            Assert.Equal(30.3, sheet.GetRow(4).GetCell(1).NumericCellValue, 6);
            Assert.Null(sheet.GetRow(5));
        }

        [Fact]
        public void TableCachedInMemcachedAndStaleChunksDropped()
        {
            // Puts this test's pager tables in memcached; the next test's constructor switches
            // back to files.
            UseStore(true);
            var session = NewSession();
            string pagerId = RenderPager(session, new SeqSource(servers.ConnectionString));
            // The memcached key is session id, session id and pager id joined by "_". "<key>_n"
            // holds how many chunks the table was split into.
            string key = session.SessionID + "_" + session.SessionID + "_" + pagerId;
            var memcached = new Enyim.Caching.MemcachedClient("127.0.0.1:" + servers.MemcachedPort);
            // The five default rows fit in one chunk, and no file folder is made for the session.
            Assert.Equal("1", memcached.Get<string>(key + "_n"));
            Assert.False(Directory.Exists(Path.Combine(CachePath, session.SessionID)));

            // New parameters requery: a table of two chunks replaces the one of one chunk.
            JToken page = Page(session, pagerId, new { n = 8000 }, 7999, 10);
            Assert.Equal(8000, (int)page["itemCount"]);
            Assert.Equal("2", memcached.Get<string>(key + "_n"));
            // Null parameters reuse the cached 8000-row table from its first row.
            page = Page(session, pagerId, null, 0, 10);
            Assert.Equal(8000, (int)page["itemCount"]);
            Assert.Equal("1", Column(page, "id")[0]);
        }

        [Fact]
        public void StoredProcedureSourcePages()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new SpGoods(servers.ConnectionString));
            // itemCount comes from goods_sum (6), and offset 2 with count 2 gives ids 3 and 4.
            JToken page = Page(session, pagerId, new { }, 2, 2);
            Assert.Equal(6, (int)page["itemCount"]);
            Assert.Equal(new[] { "3", "4" }, Column(page, "id"));
        }

        [Fact]
        public void SubtotalRowsAfterEachGroup()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new KindSubtotals(servers.ConnectionString));
            // Asked again with new parameters, the requeried table gets its subtotals as well.
            JToken page = Page(session, pagerId, new { }, 0, 20);
            // Tea rows 10.50 + 20.00 + 40.00 give 70.5, and drinks 30.25 + 5.00 + 12.00 give
            // 47.25. Each subtotal row has no name and shows "小计：" in kind.
            Assert.Equal(new[] { "红茶", "绿茶", "白茶", null, "咖啡", "可乐", "果汁", null }, Column(page, "name"));
            Assert.Equal("小计：", Column(page, "kind")[3]);
            Assert.Equal(70.5m, decimal.Parse(Column(page, "price")[3]));
            Assert.Equal(47.25m, decimal.Parse(Column(page, "price")[7]));
        }

        [Fact]
        public void TreeRowsFollowTheirRootsAndPreload()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new GoodsTree(servers.ConnectionString));
            JToken page = Page(session, pagerId, new { }, 0, 10);
            // itemCount counts only the roots, 1 and 3. Children follow their parent: 2 and 5
            // under 1, 4 under 3, 6 under 4.
            Assert.Equal(2, (int)page["itemCount"]);
            Assert.Equal(new[] { "1", "2", "5", "3", "4", "6" }, Column(page, "id"));
            // All six rows with just id and price, in query order, so index 4 is id 5 at 40.00.
            JToken preload = Call(session, "GetPagerPreloadItems", new { pagerId, fields = "id,price" });
            Assert.Equal(6, ((JArray)preload).Count);
            Assert.Equal(40m, (decimal)preload[4]["price"]);
        }

        [Fact]
        public void RowsAddedChangedAndDeletedInTheCachedData()
        {
            var session = NewSession();
            string pagerId = RenderPager(session, new GoodsSource(servers.ConnectionString));
            // index -1 puts the new row at the end.
            Call(session, "AddPagerRow", new { pagerId, data = new { id = 7, name = "奶茶", kind = "茶", price = 9, qty = 1, day = (string)null, pid = 0 }, index = -1 });
            Call(session, "ModifyPagerRow", new { pagerId, keyFields = new[] { "id" }, data = new { id = 1, name = "新红茶" } });
            Call(session, "DeletePagerRow", new { pagerId, keyFields = new[] { "id" }, data = new { id = 3 } });
            JToken page = Page(session, pagerId, null, 0, 20);
            // 红茶 renamed, 咖啡 gone and 奶茶 appended, all in the cached table only.
            Assert.Equal(new[] { "新红茶", "绿茶", "可乐", "白茶", "果汁", "奶茶" }, Column(page, "name"));
            // Dropped, the cache is filled from the database again.
            Call(session, "InvalidatePager", new { pagerId, keyField = (string)null, keyValue = (string)null });
            // After invalidation the six rows from the database come back unchanged.
            Assert.Equal(new[] { "红茶", "绿茶", "咖啡", "可乐", "白茶", "果汁" }, Column(Page(session, pagerId, null, 0, 20), "name"));
        }
    }
}
