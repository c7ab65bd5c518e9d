/*
 * Tests the Order functions that save, list and post bills against the StandIn class fixture's
 * database. Orders.Call routes each call. Names in GatedFunctions go through db.Host, whose reply
 * must carry Code 0, and every other name goes through db.Data. Orders.Goods builds the nested
 * order, colour and size request that a save takes. The save tests read stock with db.Stock before
 * and after each call and check the difference. The post tests post drafts, check the resulting
 * stock, and check that another secret is refused by a gated function.
 */
using System.Linq;
using CommunicationLib.Entitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdaTra.Tests
{
    static class Orders
    {
        /// <summary>
        /// Call routes these names through db.Host, with no fallback to db.Data. Any name not
        /// listed here goes to db.Data.
        /// </summary>
        static readonly string[] GatedFunctions = { "Order.PurchaseOfReturn", "Order.SalesReturn", "Order.QDstGoodsApply", "Order.SamePriceDst",
            "Order.OtherOutGoods", "Order.QueryPurchaseOfReturn", "Order.QuerySalesReturn", "Order.QuerySamePriceDst", "Order.TallyPurchaseOfReturn",
            "Order.TallySalesReturn", "Order.TallySamePriceDst", "Order.TallyOtherStorageOrder" };

        /// <summary>Calls an Order function: the gated ones through GatewayHost configured for this account, the others through AppEntry.</summary>
        public static JToken Call(this StandIn db, string fun, object request)
        {
            if (!GatedFunctions.Contains(fun)) return db.Data(fun, request);
            // Host returns the whole reply, so its Code is asserted here and only Data is
            // returned, matching what Data yields for the other names.
            JObject reply = db.Host(fun, request);
            Assert.Equal(0, (int)reply["Code"]);
            return reply["Data"];
        }

        /// <summary>
        /// One page of up to ten bills over one month. Tests replace PageSize or the dates to
        /// narrow it.
        /// </summary>
        public const string Month = "{\"StartDate\":\"2026-12-01\",\"EndDate\":\"2026-12-31\",\"Page\":1,\"PageSize\":10}";

        /// <summary>
        /// Returns the code field of each bill in Orders. The return and same-price lists need
        /// "Vchcode" instead of the default "VchCode".
        /// </summary>
        public static string[] Codes(JToken data, string field = "VchCode") => data["Orders"].Select(o => (string)o[field]).ToArray();

        /// <summary>A goods order of one goods, colour and size, as the sync centre sends it.</summary>
        public static object Goods(int id, string branch, string ptypeid, int color, int size, decimal qty, decimal price) => new
        {
            ID = id, date = "2026-12-10", etypeid = "00001", dtypeid = "00002", bctypeid = branch, bcfullname = "B" + branch, ktypeid = "00001",
            ktypeid2 = "00003", bctypeid2 = "00002", btypeid = "00001", inputno = "00001", summary = "S" + id, qty, total = qty * price,
            details = new[] { new { typeid = ptypeid, price, ordvchcode = "1001", orddlyorder = 1, qty, total = qty * price,
                _detailQty = new[] { new { colorid = color, qty, total = qty * price, _detailQty = new[] { new { sizeid = size, qty, total = qty * price } } } } } }
        };
    }

    /// <summary>Saving bills: each order in its own transaction, numbered, stored and its stock moved.</summary>
    public class OrderSaveTests : IClassFixture<StandIn>
    {
        readonly StandIn db;
        public OrderSaveTests(StandIn db) { this.db = db; }

        [Fact]
        public void SavedBillsAreDownloadedWithTheirLinesAndMoveStock()
        {
            // Stock of goods 0000100001 in 00001 for colour 1 with sizes 1 and 2, read before
            // saving so the checks are relative.
            decimal s1 = db.Stock("0000100001", "00001", 1, 1), s2 = db.Stock("0000100001", "00001", 1, 2);
            // The second order uses branch 00003, which the save refuses. The first order's qty 2
            // at price 80 gives a total of 160.
            var request = new { Orders = new[] { Orders.Goods(1, "00001", "0000100001", 1, 1, 2, 80), Orders.Goods(2, "00003", "0000100001", 1, 1, 1, 80) } };
            JToken saved = db.Data("Order.StoragePurchaseOrder", request)["Orders"];
            // Each order reports its own result, so the refused second order still leaves the
            // first one saved with a Vchcode.
            Assert.Equal("B00003未开帐", (string)saved[1]["Error"]);
            string vchcode = (string)saved[0]["Vchcode"];
            Assert.NotNull(vchcode);

            JToken bill = db.Data("Order.QueryGoodsOrder", new { Vchcodes = new[] { vchcode }, Vchtype = "34" })["Orders"].Single();
            // The number joins vchtype 34, the bill's date and the sequence 0001. The summary
            // comes back with a prefix.
            Assert.Equal(new[] { "34-20261210-0001", "0", "K01", "(API)S1", "2", "160" }, new[] { (string)bill["Number"], (string)bill["Draft"], (string)bill["StockCode"],
                (string)bill["Summary"], ((decimal)bill["Qty"]).ToString("0.##"), ((decimal)bill["Total"]).ToString("0.##") });
            Assert.Equal("P001/1/1:2=160", bill["Details"].Select(d => d["UserCode"] + "/" + d["ColorCode"] + "/" + d["SizeCode"] + ":" + ((decimal)d["Qty"]).ToString("0.##") + "=" + ((decimal)d["Total"]).ToString("0.##")).Single());
            // Only colour 1, size 1 gains the 2 bought; size 2 is unchanged.
            Assert.Equal(s1 + 2, db.Stock("0000100001", "00001", 1, 1));
            Assert.Equal(s2, db.Stock("0000100001", "00001", 1, 2));

            // The second sale needs more than is in stock: it is rolled back, the first is kept.
            decimal p2 = db.Stock("0000100002", "00001", 2, 3);
            // The second sale asks for one more than the stock p2 of its item, so moving its stock
            // fails.
            saved = db.Data("Order.StorageSaleOrder", new { Orders = new[] { Orders.Goods(1, "00001", "0000100001", 1, 1, 1, 199), Orders.Goods(2, "00001", "0000100002", 2, 3, p2 + 1, 299) } })["Orders"];
            Assert.StartsWith("单据出入库失败", (string)saved[1]["Error"]);
            // The first sale is stored and is the only bill with VchType 11, so the failed sale
            // left no row.
            Assert.Equal(1, db.Scalar("select count(*) from SaleBill where Vchcode=@p0", long.Parse((string)saved[0]["Vchcode"])));
            Assert.Equal(1, db.Scalar("select count(*) from SaleBill where VchType=11"));
            JToken sale = db.Data("Order.QueryGoodsOrder", new { Vchcodes = new[] { (string)saved[0]["Vchcode"] }, Vchtype = "11" })["Orders"].Single();
            Assert.Equal(new[] { "11-20261210-0001", "C01", "华丰服饰", "199" }, new[] { (string)sale["Number"], (string)sale["BtypeCode"], (string)sale["BtypeName"], ((decimal)sale["Total"]).ToString("0.##") });
            // The first sale of 1 brings the purchase's +2 down to s1 + 1. p2 is unchanged because
            // the failed sale's stock move was rolled back.
            Assert.Equal(s1 + 1, db.Stock("0000100001", "00001", 1, 1));
            Assert.Equal(p2, db.Stock("0000100002", "00001", 2, 3));
        }

        [Theory]
        [InlineData("Order.PurchaseOfReturn", "BuyBill", 6, -1, 0)]
        [InlineData("Order.SalesReturn", "SaleBill", 45, 1, 0)]
        [InlineData("Order.SamePriceDst", "SendBill", 226, -1, 1)]
        [InlineData("Order.OtherOutGoods", "StockBill", 251, -1, 0)]
        [InlineData("Order.OtherStorageGoods", "StockBill", 252, 1, 0)]
        [InlineData("Order.StorageIncreaseOrder", "StockBill", 14, 1, 0)]
        [InlineData("Order.ReportlossOrder", "StockBill", 9, -1, 0)]
        public void EachKindOfBillIsSavedAndMovesStock(string fun, string table, int vchtype, int sign, int toStock2)
        {
            decimal stock = db.Stock("0000100002", "00001", 2, 3), stock2 = db.Stock("0000100002", "00003", 2, 3);
            object order = Orders.Goods(1, "00001", "0000100002", 2, 3, 2, 120);
            // Vchtypes 252, 14 and 9 get a shorter order without the second stock, second branch,
            // department or summary fields, and their colour and size ids are sent as strings.
            if (vchtype == 252 || vchtype == 14 || vchtype == 9)
                order = new { ID = 1, date = "2026-12-10", etypeid = "00001", bctypeid = "00001", ktypeid = "00001", btypeid = "00001", inputno = "00001", qty = 2, total = 240,
                    details = new[] { new { typeid = "0000100002", price = 120, qty = 2, total = 240,
                        _detailQty = new[] { new { colorid = "2", qty = 2, total = 240, _detailQty = new[] { new { sizeid = "3", qty = 2, total = 240 } } } } } } };
            string vchcode = (string)db.Call(fun, new { Orders = new[] { order } })["Orders"].Single()["Vchcode"];
            // The bill lands in the table for its kind with the expected VchType, with Draft 0 and
            // branch 00001.
            Assert.Equal(vchtype, db.Scalar("select VchType from " + table + " where Vchcode=@p0 and Draft=0 and BranchId='00001'", long.Parse(vchcode)));
            // sign is the stock change in 00001 and toStock2 the gain in 00003. For example,
            // SamePriceDst gives stock − 2 and stock2 + 2.
            Assert.Equal(stock + sign * 2, db.Stock("0000100002", "00001", 2, 3));
            Assert.Equal(stock2 + toStock2 * 2, db.Stock("0000100002", "00003", 2, 3));
        }
    }

    /// <summary>Posting drafts, and the gate on the functions only the named account may call.</summary>
    public class OrderPostTests : IClassFixture<StandIn>
    {
        readonly StandIn db;
        public OrderPostTests(StandIn db) { this.db = db; }

        [Fact]
        public void PostingDraftsMovesTheirStockOnce()
        {
            // Each code gets its own status: 5001 posts with 0 and 4444 gets -1.
            JToken results = db.Call("Order.TallyPurchaseOfReturn", new { Vchcodes = new[] { "5001", "4444" } });
            Assert.Equal(new[] { "5001:0", "4444:-1" }, results.Select(r => r["Vchcode"] + ":" + r["Status"]).ToArray());
            // These are absolute values, so they depend on the fixture's starting rows and on the
            // postings made earlier in this method.
            Assert.Equal(4m, db.Stock("0000100001", "00001", 1, 1));
            Assert.Equal(0, db.Scalar("select Draft from BuyBill where Vchcode=5001"));
            // Posting 5001 a second time is answered with a message instead of moving its stock
            // again.
            Assert.Equal("单据已被处理", (string)db.Call("Order.TallyPurchaseOfReturn", new { Vchcodes = new[] { "5001" } }).Single()["Msg"]);

            Assert.Equal(0, (int)db.Call("Order.TallySalesReturn", new { Vchcodes = new[] { "6001" } }).Single()["Status"]);
            Assert.Equal(9m, db.Stock("0000100002", "00001", 2, 3));
            Assert.Equal(0, (int)db.Call("Order.TallySamePriceDst", new { Vchcodes = new[] { "7001" } }).Single()["Status"]);
            Assert.Equal(new[] { 3m, 3m }, new[] { db.Stock("0000100001", "00001", 1, 1), db.Stock("0000100001", "00003", 1, 1) });
            Assert.Equal(0, (int)db.Call("Order.TallyOtherStorageOrder", new { Vchcodes = new[] { "8001" } }).Single()["Status"]);
            Assert.Equal(2m, db.Stock("0000100002", "00002", 2, 3));
        }

        [Fact]
        public void GatedFunctionsRefuseAnyOtherSecret()
        {
            // Appending ";" gives a different secret. The gated function answers Code 1 and leaves
            // 5002 a draft, while the ungated StoragePurchaseOrder still answers 0.
            string other = db.Secret + ";";
            Assert.Equal(1, (int)db.Host("Order.TallyPurchaseOfReturn", "{\"Vchcodes\":[\"5002\"]}", other)["Code"]);
            Assert.Equal(0, StandIn.Call(other, "Order.StoragePurchaseOrder", "{\"Orders\":[]}").Code);
            Assert.Equal(1, db.Scalar("select Draft from BuyBill where Vchcode=5002"));
        }
    }
}
