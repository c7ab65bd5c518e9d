using System;
using System.IO;
using System.Linq;
using System.Web;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>The admin page ServerTools and its Cuid web methods, as ASP.NET calls them.</summary>
    public class AdminTests
    {
        const string ServerToolsService = "/Galbenia.Web/Galbenia.Web.Admin.ServerTools.ajax";

        static AdminTests()
        {
            // Outside a host, configuration can't be read while a test's HttpContext is current:
            // Cuid's settings and the trace settings are read first.
            Cuid.ForSqlServer = false;
            System.Diagnostics.Trace.TraceInformation("AdminTests");
        }

        [Fact]
        public void ServerToolsRendersWithCuid()
        {
            // As GspxHandler runs a page once it has found it (outside a host the request has no app-relative path).
            var pageInfo = new PageInfo("_Sys/Admin/ServerTools.gspx");
            var context = new HttpContext(new AjaxTests.Request("/_Sys/Admin/ServerTools.gspx", "", "", new StringWriter()));
            string html = GspxHandler.Render(context, pageInfo, Galbenia.Web.Script.Internal.TagScript.Load(pageInfo));
            // Without a volume serial or WMI (Mono), the site id ends with the number kept in data/Cuid.SiteID_*.dat.
            string saved = File.ReadAllText(Directory.GetFiles(Cuid.DataPath, "Cuid.SiteID_*.dat").Single());
            Assert.Contains("_部署路径_IPList_" + saved + "</td>", html);
            Assert.Contains(">Hi</td><td valign=\"middle\">" + Cuid.Hi + "</td>", html);
        }

        static JToken CuidInfo(string method, string body)
        {
            int status;
            string answer = AjaxTests.Call(ServerToolsService, method, body, out status);
            Assert.True(status == 200, answer);
            return JObject.Parse(answer)["result"];
        }

        [Fact]
        public void CuidIdsIncreaseAndDecodeBack()
        {
            DateTime before = DateTime.Now.AddSeconds(-1);
            JToken first = CuidInfo("GetCuidInfo", "{}"), second = CuidInfo("GetCuidInfo", "{}");
            ulong firstId = ulong.Parse((string)first["cuid"]);
            Assert.True(ulong.Parse((string)second["cuid"]) > firstId);
            JToken decoded = CuidInfo("GetCuidInfo2", "{\"cuidStr\": \"" + firstId + "\"}");
            Assert.Equal((long)Cuid.Hi, (long)decoded["hi"]);
            Assert.Equal((string)first["datetime"], (string)decoded["datetime"]);
            Assert.InRange(DateTime.Parse((string)decoded["datetime"]), before, DateTime.Now.AddSeconds(1));

            int status;
            Assert.Contains("Cuid格式不正确", AjaxTests.Call(ServerToolsService, "GetCuidInfo2", "{\"cuidStr\": \"-1\"}", out status));
            Assert.Equal(500, status);
        }
    }
}
