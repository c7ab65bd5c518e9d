/*
 * Checks the Auth, Branch and Goods read functions and AppEntry's name dispatch against the
 * fixture's demo rows. Most calls go through db.Data or StandIn.Call, and one runs the GatewayHost
 * process through StandIn.RunGatewayHost. Expected totals, versions and codes come from those
 * rows, and some asserts depend on the order of calls within their test, as in the secret check.
 * Failures are checked as reply codes. One test waits for the day's log file to show the exception
 * it caused.
 */
using System.Linq;
using CommunicationLib.Entitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdaTra.Tests
{
    /// <summary>Auth, Branch, Goods and the dispatch, through AppEntry against the FZDEMO demo rows.</summary>
    public class ReadTests : IClassFixture<StandIn>
    {
        readonly StandIn db;
        public ReadTests(StandIn db) { this.db = db; }

        /// <summary>
        /// Returns the given field of every item, as strings in list order.
        /// </summary>
        static string[] Values(JToken list, string field) => list.Select(t => (string)t[field]).ToArray();

        [Fact]
        public void GatewayHostCallsThePlugIn()
        {
            // Page 2 of size 2 over three branches holds only the third branch, 00003.
            JObject reply = StandIn.RunGatewayHost(db.Secret, "Branch.BranchList", "{\"Page\":2,\"Size\":2,\"Version\":0}");
            Assert.Equal(0, (int)reply["Code"]);
            Assert.Equal(3, (int)reply["Data"]["Total"]);
            Assert.Equal(new[] { "00003" }, Values(reply["Data"]["COUNTER"], "BranchID"));
        }

        [Fact]
        public void ValidateSecretKnowsOnlySecretsInUse()
        {
            // Appending ";" makes a secret that is unknown until a call uses it. The db.Data call
            // in between uses db.Secret, so only the Goods.Size call makes ValidateSecret answer
            // 0.
            string secret = db.Secret + ";";
            Assert.Equal(2, StandIn.Call(secret, "Auth.ValidateSecret", "").Code);
            db.Data("Branch.StockList", new { BranchID = "00001" });
            Assert.Equal(2, StandIn.Call(secret, "Auth.ValidateSecret", "").Code);
            StandIn.Call(secret, "Goods.Size", "{}");
            ReplyEntity reply = StandIn.Call(secret, "Auth.ValidateSecret", "");
            Assert.Equal(0, reply.Code);
            Assert.Equal(CommunicationLib.Constant.APICode.ErrorToString(0), reply.Data);
        }

        [Fact]
        public void BranchFunctionsListTheBranchArchives()
        {
            JToken page = db.Data("Branch.BranchList", new { Page = 1, Size = 2, Version = 0 });
            // Three branches in pages of two give MaxPage 2; 7 is the newest version among the
            // rows.
            Assert.Equal(new[] { 3, 2, 7 }, new[] { (int)page["Total"], (int)page["MaxPage"], (int)page["Version"] });
            Assert.Equal(new[] { "00001", "00002" }, Values(page["COUNTER"], "BranchID"));
            // From version 5, only rows changed after it come back: here, branch 00003 marked
            // deleted.
            page = db.Data("Branch.BranchList", new { Page = 1, Size = 2, Version = 5 });
            Assert.Equal(new[] { "00003:1" }, page["COUNTER"].Select(b => b["BranchID"] + ":" + b["Deleted"]).ToArray());
            // A client at the newest tag gets no rows and keeps its version.
            page = db.Data("Branch.BranchList", new { Page = 1, Size = 2, Version = 7 });
            Assert.Equal(new[] { 0, 7 }, new[] { (int)page["Total"], (int)page["Version"] });

            page = db.Data("Branch.EmployeeList", new { Page = 1, Size = 10, Version = 0 });
            Assert.Equal(new[] { "00001", "00002" }, Values(page["COUNTER"], "ID"));
            Assert.Equal(4, (int)page["Version"]);

            Assert.Equal(new[] { "000010000300001", "000010000400001" }, Values(db.Data("Branch.BranchAtypeList", new { BranchID = "00001" })["COUNTER"], "TypeID"));
            JToken stocks = db.Data("Branch.StockList", new { BranchID = "00001" })["COUNTER"];
            Assert.Equal(new[] { "K01", "K02" }, Values(stocks, "UserCode"));
            // IsDefault comes back as a string: 1 for K01 and 0 for K02.
            Assert.Equal(new[] { "1", "0" }, Values(stocks, "IsDefault"));
            Assert.Equal(new[] { "C01", "C02" }, Values(db.Data("Branch.BtypeList", new { BranchID = "00001" })["COUNTER"], "UserCode"));
            Assert.Equal(new[] { "00001", "00002" }, Values(db.Data("Branch.DepartmentList", new { BranchID = "00001" })["COUNTER"], "Dtypeid"));
            JToken shops = db.Data("Branch.ShopList", new { BranchID = "00002" })["COUNTER"];
            // Each shop is written as ID:ShopCode:State.
            Assert.Equal(new[] { "1:S01:2", "2:S02:1" }, shops.Select(s => s["ID"] + ":" + s["ShopCode"] + ":" + s["State"]).ToArray());
        }

        [Theory]
        [InlineData("Branch.StockList", 11)]
        [InlineData("Branch.BtypeList", 11)]
        [InlineData("Branch.DepartmentList", 11)]
        [InlineData("Branch.ShopList", 8)]
        public void BranchListsNeedABranch(string fun, int code)
        {
            // An empty request has no BranchID. ShopList answers a different code from the other
            // three.
            ReplyEntity reply = StandIn.Call(db.Secret, fun, "{}");
            Assert.Equal(code, reply.Code);
        }

        [Fact]
        public void GoodsFunctionsListGoodsAndStock()
        {
            Assert.Equal(new[] { "0000100001", "0000100002" }, Values(db.Data("Goods.Brand", "{}")["List"], "ID"));
            JToken types = db.Data("Goods.AssistType", "{}")["List"];
            // Each assist type's attribute IDs are joined by commas, which gives two types.
            Assert.Equal(new[] { "1,2", "3" }, types.Select(t => string.Join(",", Values(t["Attributes"], "ID"))).ToArray());
            Assert.Equal(new[] { "S", "M", "L" }, Values(db.Data("Goods.Size", "{}")["List"], "Name"));
            Assert.Equal(2, db.Data("Goods.Color", "{}")["List"].Count());

            JToken list = db.Data("Goods.List", new { Page = 1, Size = 10, Version = 0 });
            // Both goods fit on one page of ten. Listing from version 11 returns nothing.
            Assert.Equal(new[] { 2, 1, 11 }, new[] { (int)list["Total"], (int)list["Totalpage"], (int)list["Version"] });
            JToken shirt = list["List"][0];
            // Attributes is a single string with a trailing comma.
            Assert.Equal(new[] { "0000100001", "1,3,", "199" }, new[] { (string)shirt["ID"], (string)shirt["Attributes"], ((decimal)shirt["Price"]).ToString("0.##") });
            Assert.Equal(299.5m, (decimal)list["List"][1]["Price"]);
            // Every colour x size of the goods, with the stock of all stocks summed, 0 where none.
            Assert.Equal(new[] { "1/1:7", "1/2:0", "2/1:0", "2/2:4" }, shirt["Details"].Select(d => d["ColorID"] + "/" + d["SizeID"] + ":" + ((decimal)d["Qty"]).ToString("0.##")).OrderBy(s => s).ToArray());
            Assert.Equal(0, db.Data("Goods.List", new { Page = 1, Size = 10, Version = 11 })["List"].Count());

            JToken info = db.Data("Goods.Info", new { IDs = new[] { "0000100001" } })["List"];
            Assert.Equal("0000100001", (string)info[0]["BrandID"]);
            // Goods.Info lists only the colour and size pairs that have stock, while Goods.List
            // also lists the pairs with zero.
            Assert.Equal(new[] { "1/1:7", "2/2:4" }, info[0]["Details"].Select(d => d["ColorID"] + "/" + d["SizeID"] + ":" + ((decimal)d["Qty"]).ToString("0.##")).OrderBy(s => s).ToArray());
            JToken inv = db.Data("Goods.Inv", new { IDs = new[] { "0000100002", "nosuch" } })["List"];
            // An unknown ID still gets an entry, with empty Details.
            Assert.Equal(new[] { "0000100002", "nosuch" }, Values(inv, "ID"));
            Assert.Equal(8m, (decimal)inv[0]["Details"][0]["Qty"]);
            Assert.Empty(inv[1]["Details"]);
        }

        [Fact]
        public void AnExceptionIsAnswered500AndLogged()
        {
            string endPoint = "ep-" + System.Guid.NewGuid().ToString("N");
            // The connection string names no database and gives no password, and the call answers
            // 500. A fresh endpoint name lets this call's log line be told apart.
            Assert.Equal(500, new AppEntry().CallAPI(endPoint, "Data Source=127.0.0.1;User ID=sa", "Branch.BranchList", "{}").Code);
            // The log file is named by the current day and sits in the log folder beside the
            // AppEntry assembly.
            string log = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(AppEntry).Assembly.Location), "log", System.DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // The log may be written after the call returns, so this waits up to 50 × 100 ms for
            // the endpoint name to appear.
            for (int i = 0; i < 50 && !(System.IO.File.Exists(log) && ReadShared(log).Contains(endPoint)); i++) System.Threading.Thread.Sleep(100);
            Assert.Contains("用户[" + endPoint + "]:System.Collections.Generic.KeyNotFoundException", ReadShared(log));
        }

        static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the logger may still hold it open
            // for writing.
            using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                return new System.IO.StreamReader(stream).ReadToEnd();
        }

        [Theory]
        [InlineData("Nothing.Here", "{}", 6)]
        [InlineData("Auth.Other", "{}", 6)]
        [InlineData("Branch.Other", "{}", 8)]
        [InlineData("Goods.Other", "{}", 8)]
        [InlineData("VIP.Other", "{}", 1)]
        [InlineData("Order.Other", "{}", 1)]
        [InlineData("Goods.List", "not json", 8)]
        public void DispatchAnswersUnknownNamesAndBadRequests(string fun, string request, int code)
        {
            // Unknown groups answer 6, and unknown names under Branch or Goods answer 8. Names
            // under VIP or Order answer 1, and a request that is not JSON answers 8.
            Assert.Equal(code, StandIn.Call(db.Secret, fun, request).Code);
        }
    }
}
