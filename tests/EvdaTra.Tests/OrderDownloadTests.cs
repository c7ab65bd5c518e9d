using System.Linq;
using CommunicationLib.Entitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdaTra.Tests
{
    /// <summary>Acknowledging downloaded bills: the acknowledge table and the codes, in one transaction.</summary>
    public class OrderAcknowledgeTests : IClassFixture<StandIn>
    {
        readonly StandIn db;
        public OrderAcknowledgeTests(StandIn db) { this.db = db; }

        [Fact]
        public void AcknowledgingCreatesTheTableAndRecordsTheCodesInOneTransaction()
        {
            // A code given twice breaks the table's key: the table made for it is rolled back too.
            Assert.Equal(500, StandIn.Call(db.Secret, "Order.SetVchCodes", "{\"VchCodes\":\"9001,9001\"}").Code);
            Assert.Equal(0, db.Scalar("select count(*) from sysobjects where name='API_DownedVchcode'"));
            Assert.Equal(0, StandIn.Call(db.Secret, "Order.SetVchCodes", "{\"VchCodes\":\"9001,9002\"}").Code);
            Assert.Equal(2, db.Scalar("select count(*) from API_DownedVchcode where in_strSecret='FZDEMO' and Vchcode in (9001,9002)"));
            // Again, into the table that now exists: codes already recorded are skipped.
            Assert.Equal(0, StandIn.Call(db.Secret, "Order.SetVchCodes", "{\"VchCodes\":\"9002,9003\"}").Code);
            Assert.Equal(3, db.Scalar("select count(*) from API_DownedVchcode where in_strSecret='FZDEMO' and Vchcode in (9001,9002,9003)"));
            // A code another secret has recorded is recorded for this secret too.
            db.Scalar("insert into API_DownedVchcode (in_strSecret,Vchcode) values ('FZCOPY',9004)");
            Assert.Equal(0, StandIn.Call(db.Secret, "Order.SetVchCodes", "{\"VchCodes\":\"9004\"}").Code);
            Assert.Equal(2, db.Scalar("select count(*) from API_DownedVchcode where Vchcode=9004"));
        }
    }

    /// <summary>The stand-in after the sync centre has acknowledged purchase order 1001 and sales return 6001.</summary>
    public sealed class AcknowledgedStandIn : StandIn
    {
        public AcknowledgedStandIn() { Data("Order.SetVchCodes", new { VchCodes = "1001,6001" }); }
    }

    /// <summary>The downloads: open bills with their lines, acknowledged ones left out.</summary>
    public class OrderDownloadTests : IClassFixture<AcknowledgedStandIn>
    {
        readonly StandIn db;
        public OrderDownloadTests(AcknowledgedStandIn db) { this.db = db; }

        [Fact]
        public void DownloadsListOpenBillsWithTheirLinesAndLeaveOutAcknowledgedOnes()
        {
            // A page of one, after the earlier order 1001: the page's lines are those of the page's order.
            JToken purchase = db.Data("Order.QueryPurchaseOrder", Orders.Month.Replace("\"PageSize\":10", "\"PageSize\":1"));
            Assert.Equal(new[] { "1002" }, Orders.Codes(purchase));
            Assert.Equal(160m, (decimal)purchase["Orders"][0]["Total"]);
            Assert.Equal(new[] { "P001/2/1:2=160" }, purchase["Orders"][0]["Details"]
                .Select(d => d["UserCode"] + "/" + d["ColorCode"] + "/" + d["SizeCode"] + ":" + ((decimal)d["Qty"]).ToString("0.##") + "=" + ((decimal)d["Total"]).ToString("0.##")).ToArray());
            Assert.Equal(new[] { "2001" }, Orders.Codes(db.Data("Order.QuerySaleOrder", Orders.Month)));
            Assert.Equal(new[] { "3001" }, Orders.Codes(db.Call("Order.QDstGoodsApply", Orders.Month)));
            JToken returns = db.Call("Order.QueryPurchaseOfReturn", Orders.Month);
            Assert.Equal(1, (int)returns["TotalCount"]);
            Assert.Equal(new[] { "5001" }, Orders.Codes(returns, "Vchcode"));
            Assert.Equal(1m, (decimal)returns["Orders"][0]["Details"].Single()["Qty"]);
            Assert.Equal(0, (int)db.Call("Order.QuerySalesReturn", Orders.Month)["TotalCount"]);
            Assert.Equal(new[] { "7001" }, Orders.Codes(db.Call("Order.QuerySamePriceDst", Orders.Month), "Vchcode"));
            JToken otherPage = db.Data("Order.QueryOtherStorageOrder", Orders.Month);
            Assert.Equal(new[] { "8001" }, Orders.Codes(otherPage));
            // A bill with no second stock or department: those codes and names come back empty.
            Assert.Equal(new[] { "华丰服饰", "", "" }, new[] { (string)otherPage["Orders"][0]["BtypeName"], (string)otherPage["Orders"][0]["Stock2Code"], (string)otherPage["Orders"][0]["DepartName"] });
            JToken other = db.Data("Order.QueryGoodsOrder", new { Vchcodes = new[] { "8001" }, Vchtype = "252" })["Orders"].Single();
            Assert.Equal(new[] { "QR-001", "1", "K02", "", "P002/2/3:2" }, new[] { (string)other["Number"], (string)other["Draft"], (string)other["StockCode"], (string)other["DepartCode"],
                other["Details"].Select(d => d["UserCode"] + "/" + d["ColorCode"] + "/" + d["SizeCode"] + ":" + ((decimal)d["Qty"]).ToString("0.##")).Single() });

            db.Data("Order.SetVchCodes", new { VchCodes = "1002,5001" });
            Assert.Equal(0, (int)db.Data("Order.QueryPurchaseOrder", Orders.Month)["TotalCount"]);
            Assert.Equal(0, (int)db.Call("Order.QueryPurchaseOfReturn", Orders.Month)["TotalCount"]);
        }

        [Theory]
        [InlineData("Order.QueryPurchaseOrder", "{\"StartDate\":\"2026-12-31\",\"EndDate\":\"2026-12-01\",\"Page\":1,\"PageSize\":10}", 0, "0")]
        [InlineData("Order.QueryPurchaseOrder", "{\"StartDate\":\"2026-12-01\",\"EndDate\":\"2026-12-31\",\"Page\":1,\"PageSize\":0}", 500, null)]
        [InlineData("Order.QueryGoodsOrder", "{\"Vchcodes\":[],\"Vchtype\":\"34\"}", 8, null)]
        [InlineData("Order.QueryGoodsOrder", "{\"Vchcodes\":[\"1\"],\"Vchtype\":\"99\"}", 8, null)]
        public void DownloadsOutsideTheirRangeFindNothing(string fun, string request, int code, string count)
        {
            ReplyEntity reply = StandIn.Call(db.Secret, fun, request);
            Assert.Equal(code, reply.Code);
            if (count != null) Assert.Equal(count, JToken.FromObject(reply.Data)["TotalCount"].ToString());
        }
    }
}
