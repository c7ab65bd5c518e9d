using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using NPOI.SS.UserModel;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>
    /// The Excel export page (_Sys/UI/Report/Export.gspx) as the page handler runs it for a posted report; in the data
    /// tests' collection, which export too, so no test runs while another has set Settings.WebExportMode.
    /// </summary>
    [Collection("data")]
    public class ExportTests
    {
        /// <summary>JavaScript's escape(), as the client sends the data.</summary>
        internal static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c > 0xff) sb.AppendFormat("%u{0:X4}", (int)c);
                else if (char.IsLetterOrDigit(c) || "@*_+-./".IndexOf(c) >= 0) sb.Append(c);
                else sb.AppendFormat("%{0:X2}", (int)c);
            }
            return sb.ToString();
        }

        private const string Report = "{\"reportName\":\"销售[明细]\",\"detailFields\":[{\"name\":\"名称\",\"dataField\":\"name\"},"
            + "{\"name\":\"金额\",\"dataField\":\"amt\",\"columnType\":\"Number\",\"decimalDigits\":1},"
            + "{\"name\":\"状态\",\"dataField\":\"st\"}],"
            + "\"detailData\":{\"itemList\":[{\"name\":\"甲\",\"amt\":1.26,\"st\":1},{\"name\":\"乙\",\"amt\":2,\"st\":0}]}}";

        private static HttpContext Export(WebExportMode mode, AjaxTests.Request request)
        {
            var context = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            WebExportMode old = Settings.WebExportMode;
            Settings.WebExportMode = mode;
            try
            {
                // As GspxHandler runs a page once it has found it (outside a host the request has no app-relative path).
                var pageInfo = new PageInfo("_Sys/UI/Report/Export.gspx");
                GspxHandler.Render(context, pageInfo, Galbenia.Web.Script.Internal.TagScript.Load(pageInfo));
                context.Response.Flush();
            }
            finally
            {
                Settings.WebExportMode = old;
            }
            return context;
        }

        private static AjaxTests.Request Post(string json)
        {
            return new AjaxTests.Request("/_Sys/UI/Report/Export.gspx", "", "data=" + HttpUtility.UrlEncode(Escape(json)), new StringWriter(),
                "application/x-www-form-urlencoded");
        }

        [Theory]
        [InlineData(WebExportMode.NPOI)]
        [InlineData(WebExportMode.NPOI2007)]
        public void PostedRowsExportedToExcel(WebExportMode mode)
        {
            // The xlsx is written through BaseDirectory + "data\\" (a site's folder ends with a slash; the test host's doesn't).
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "data");
            AjaxTests.Request request = Post(Report);
            HttpContext context = Export(mode, request);
            Assert.Contains("attachment; filename=", context.Response.Headers["content-disposition"] ?? string.Join(";", context.Response.Headers.AllKeys));
            request.Sent.Position = 0;
            IWorkbook book = WorkbookFactory.Create(request.Sent);
            ISheet sheet = book.GetSheetAt(0);
            Assert.Equal("销售【明细】", sheet.SheetName);
            Assert.Equal("销售[明细]", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("金额", sheet.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("甲", sheet.GetRow(2).GetCell(0).StringCellValue);
            // Rows the client sends are written as they come (formatters apply to a pager's rows).
            Assert.Equal(1.26, sheet.GetRow(2).GetCell(1).NumericCellValue, 6);
            Assert.Equal("乙", sheet.GetRow(3).GetCell(0).StringCellValue);
            Assert.Equal(0, sheet.GetRow(3).GetCell(2).NumericCellValue, 6);

            // One column: the title and the rows have no other cell to merge with.
            request = Post("{\"reportName\":\"R\",\"detailFields\":[{\"name\":\"名称\",\"dataField\":\"name\"}],\"detailData\":{\"itemList\":[{\"name\":\"甲\"}]}}");
            Export(mode, request);
            request.Sent.Position = 0;
            Assert.Equal("甲", WorkbookFactory.Create(request.Sent).GetSheetAt(0).GetRow(2).GetCell(0).StringCellValue);
        }
    
        [Fact]
        public void AsposeModeRefusedWithoutLicence()
        {
            var e = Assert.ThrowsAny<Exception>(() => Export(WebExportMode.Aspose, Post(Report)));
            Assert.Contains("许可", e.Message);
        }
    
        /// <summary>A grid's data: the rows of a table, as a DbHelper query gives them.</summary>
        public class TableSource : IPagerDataSource
        {
            private readonly System.Data.DataTable table;
            public TableSource(System.Data.DataTable table) { this.table = table; }
            public object GetItemList(int first, int count) { return DbHelper.DataTableToItemList(table, first, count); }
            public int GetItemCount() { return table.Rows.Count; }
            public void InvalidateCache() { }
            public string SessionID { get; set; }
            public string PagerId { get; set; }
            public string PageUrl { get; set; }
            public bool IsReporting { get; set; }
            public bool RealRowItemCount { get; set; }
        }

        [Fact]
        public void PagerRowsExportedThroughFormatters()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("amt", typeof(decimal));
            table.Columns.Add("st", typeof(int));
            table.Columns.Add("day", typeof(DateTime));
            table.Columns.Add("kind", typeof(string));
            table.Columns.Add("money", typeof(decimal));
            table.Rows.Add(1234.567m, 1, new DateTime(2026, 5, 4, 13, 14, 15), "b", 10005.3m);

            // The page's pager keeps its data source in the session, where the export finds it.
            var context = new HttpContext(new AjaxTests.Request("/Grid.gspx", "", "", new StringWriter(), "text/html"));
            var session = new HttpSessionStateContainer("s1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            var scriptContext = new ScriptContext(context, new PageInfo("Grid.gspx"));
            scriptContext["ds"] = new TableSource(table);
            Galbenia.Web.Script.Internal.TagScript.Parse(new StringReader("<c:Page xmlns:c=\"Galbenia.Content\" xmlns:u=\"Galbenia.UI\">"
                + "<u:Pager ID=\"grid\" DataSource=\"${ds}\"/></c:Page>"), "Grid.gspx").Run(scriptContext, new HtmlTextWriter(new StringBuilder(), false));
            string pagerId = null;
            for (int i = 0; i < context.Session.Count; i++) if (context.Session.Keys[i].StartsWith("pi_")) pagerId = context.Session.Keys[i].Substring(3);

            string json = "{\"detailPagerId\":\"" + pagerId.Replace("$", "\\u0024") + "\",\"detailFields\":["
                + "{\"name\":\"a\",\"dataField\":\"amt\",\"columnType\":\"Number\",\"decimalDigits\":1},"
                + "{\"name\":\"s\",\"dataField\":\"st\",\"replaceText\":\"0=未审,1=已审\"},"
                + "{\"name\":\"d\",\"dataField\":\"day\",\"columnType\":\"Date\"},"
                + "{\"name\":\"k\",\"dataField\":\"kind\",\"columnType\":\"DropDown\",\"itemData\":{\"a\":\"甲类\",\"b\":\"乙类\"}},"
                + "{\"name\":\"m\",\"dataField\":\"money\",\"columnType\":\"Number\",\"upperCaseKind\":1}]}";
            AjaxTests.Request request = Post(json);
            var export = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(export, session);
            var pageInfo = new PageInfo("_Sys/UI/Report/Export.gspx");
            GspxHandler.Render(export, pageInfo, Galbenia.Web.Script.Internal.TagScript.Load(pageInfo));
            export.Response.Flush();

            request.Sent.Position = 0;
            IRow row = WorkbookFactory.Create(request.Sent).GetSheetAt(0).GetRow(1);
            Assert.Equal(1234.6, row.GetCell(0).NumericCellValue, 6);
            Assert.Equal("已审", row.GetCell(1).StringCellValue);
            Assert.Equal(new DateTime(2026, 5, 4), row.GetCell(2).DateCellValue);
            Assert.Equal("乙类", row.GetCell(3).StringCellValue);
            Assert.Equal("壹万零伍元叁角", row.GetCell(4).StringCellValue);
        }
    }
}
