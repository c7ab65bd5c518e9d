/*
 * Tests the VIP functions through direct AppEntry calls against FZDEMO's member cards: listing
 * types and members, querying, creating, modifying and rejecting bad cards. ServePhoto runs a
 * local HTTP listener on a free port, so a card can name a photo URL on the loopback address. One
 * StandIn is shared by every test in the class, so rows one test writes are visible to tests that
 * run later.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdaTra.Tests
{
    /// <summary>The VIP functions, through AppEntry against FZDEMO's member cards.</summary>
    public class VipTests : IClassFixture<StandIn>
    {
        readonly StandIn db;
        public VipTests(StandIn db) { this.db = db; }

        /// <summary>
        /// Sent unchanged as every response body.
        /// </summary>
        static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };

        /// <summary>Serves Photo on 127.0.0.1 until the listener is stopped.</summary>
        static HttpListener ServePhoto(out string url)
        {
            // Port 0 makes the system pick a free port. The probe is stopped so that the
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Answers every request with the same bytes, served as image/jpeg.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Blocks until a request arrives. Stopping the listener makes this throw
                        // one of the two caught exceptions, which ends the thread.
                        var context = listener.GetContext();
                        context.Response.ContentType = "image/jpeg";
                        context.Response.ContentLength64 = Photo.Length;
                        context.Response.OutputStream.Write(Photo, 0, Photo.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            // Any path under the prefix is served; card.jpg is just the path the request uses.
            url = "http://127.0.0.1:" + port + "/card.jpg";
            return listener;
        }

        [Fact]
        public void MemberCardsAreListedQueriedCreatedAndModified()
        {
            Assert.Equal(new[] { "普通卡", "金卡", "停用卡" }, db.Data("VIP.TypeList", "{}")["Data"].Select(t => (string)t["Name"]).ToArray());
            // One member per page: 2 members give Total 2 and TotalPage 2, with UpdateTag 21.
            JToken members = db.Data("VIP.MemberList", new { Page = 1, Size = 1, Version = 0 });
            Assert.Equal(new[] { 2, 2, 21 }, new[] { (int)members["Total"], (int)members["TotalPage"], (int)members["UpdateTag"] });
            Assert.Equal("V0001", (string)members["Data"][0]["CardNo"]);
            JToken found = db.Data("VIP.QueryVIPCard", new { Phone = "00000002" })["Data"].Single();
            Assert.Equal(new[] { "V0002", "赵强", "1", "V0001", "2" }, new[] { (string)found["CardNo"], (string)found["Cardholder"], (string)found["Sex"], (string)found["TCardNo"], (string)found["CardType"] });

            // A photo on this machine is not fetched: the card is refused until it comes without one.
            string photo;
            // Started before the create call so the URL can be reached, and stopped right after
            // it.
            HttpListener server = ServePhoto(out photo);
            var vip = new { ShopID = 1, CardNo = "V1001", Password = "8642", CardType = 2, TCardNo = "V0001",
                Cardholder = "刘晓明", Sex = 1, Phone = "13700000003", StoreValidDate = "2031-01-01", CoinPurse = 300, Photo = photo };
            // Data holds one error entry per refused card.
            JToken refused = db.Data("VIP.CreateVIPCard", new { Vips = new[] { vip } })["Data"];
            server.Stop();
            Assert.Equal("照片Url地址错误或者照片大小超过2MB", (string)refused.Single()["Error"]);
            // The with expression copies the anonymous object with Photo set to null. An empty
            // array means the card was accepted.
            JToken failed = db.Data("VIP.CreateVIPCard", new { Vips = new[] { vip with { Photo = (string)null } } })["Data"];
            Assert.Equal("[]", failed.ToString(Newtonsoft.Json.Formatting.None));
            JToken card = db.Data("VIP.QueryVIPCard", new { CardNo = "V1001" })["Data"].Single();
            // BranchID 00002 comes from ShopID 1 alone; the theory's row with BranchID 00001 and
            // ShopID 1 is refused for that reason.
            Assert.Equal(new[] { "刘晓明", "8642", "V0001", "00002", "1", "300" },
                new[] { (string)card["Cardholder"], (string)card["Password"], (string)card["TCardNo"], (string)card["BranchID"], (string)card["ShopID"], (string)card["CoinPurse"] });
            Assert.Equal("LXM", db.Scalar("select HolderPY from vipcards where cardno=@p0", "V1001"));
            // Version 21 returns only cards changed after update tag 21, and that is just the new
            // card.
            Assert.Equal("V1001", (string)db.Data("VIP.MemberList", new { Page = 1, Size = 10, Version = 21 })["Data"].Single()["CardNo"]);

            // An empty Data array means every modification succeeded.
            Assert.Empty(db.Data("VIP.ModifyVIPCard", new { Vips = new[] { new { CardNo = "V1001", Cardholder = "陈晓明", Phone = "13700000009", CardType = 1, State = 0, BranchID = "00001" } } })["Data"]);
            card = db.Data("VIP.QueryVIPCard", new { Cardholder = "晓明" })["Data"].Single();
            // The password was not in the modification, so it keeps its earlier value.
            Assert.Equal(new[] { "陈晓明", "13700000009", "8642", "1", "0", "00001" }, new[] { (string)card["Cardholder"], (string)card["Phone"],
                (string)card["Password"], (string)card["CardType"], (string)card["State"], (string)card["BranchID"] });
            // HolderPY is recomputed when the holder name changes.
            Assert.Equal("CXM", db.Scalar("select HolderPY from vipcards where cardno=@p0", "V1001"));
        }

        /// <summary>
        /// Each row breaks one check. Create rows use card V2001, except the one that reuses V0001;
        /// the modify row uses V9999.
        /// </summary>
        [Theory]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00002\",\"ShopID\":1,\"CardNo\":\"V0001\",\"Cardholder\":\"A\",\"CardType\":1}", "会员卡号已经存在")]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00002\",\"ShopID\":1,\"CardNo\":\"V2001\",\"Cardholder\":\"A\",\"CardType\":1,\"TCardNo\":\"V9999\"}", "推荐人卡号错误")]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00009\",\"CardNo\":\"V2001\",\"Cardholder\":\"A\",\"CardType\":1}", "机构不存在")]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00001\",\"ShopID\":1,\"CardNo\":\"V2001\",\"Cardholder\":\"A\",\"CardType\":1}", "传入机构与商店所属机构不一致")]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00002\",\"ShopID\":1,\"CardNo\":\"V2001\",\"Cardholder\":\"A\"}", "会员卡类型错误")]
        [InlineData("VIP.CreateVIPCard", "{\"BranchID\":\"00002\",\"CardNo\":\"V2001\",\"Cardholder\":\"A\",\"CardType\":99}", "会员卡类型不存在或者被停用")]
        [InlineData("VIP.CreateVIPCard", "{\"CardNo\":\"V2001\",\"Cardholder\":\"A\",\"CardType\":1}", "机构与商店至少填写一个")]
        [InlineData("VIP.ModifyVIPCard", "{\"CardNo\":\"V9999\",\"Phone\":\"1\"}", "会员卡号不存在")]
        public void CardsFailingTheChecksAreReportedAndNotWritten(string fun, string vip, string error)
        {
            // Wraps the single card in a Vips array and expects exactly one error entry back.
            JToken failed = db.Data(fun, "{\"Vips\":[" + vip + "]}")["Data"].Single();
            Assert.Equal(error, (string)failed["Error"]);
            // Confirms that no refused create row wrote card V2001.
            Assert.Null(db.Scalar("select cardno from vipcards where cardno=@p0", "V2001"));
        }

        [Fact]
        public void QueryNeedsACondition()
        {
            // An empty CardNo as the only field gives code 8, with the error text as Data.
            var reply = StandIn.Call(db.Secret, "VIP.QueryVIPCard", "{\"CardNo\":\"\"}");
            Assert.Equal(new object[] { 8, "查询条件错误" }, new[] { (object)reply.Code, reply.Data });
        }
    }
}
