using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.UI.Charts;
using Galbenia.Web.Validation.Validators;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>The UI tags (Galbenia.UI and the controls of Galbenia.Content) on pages run as the page handler runs them.</summary>
    public class UiTagTests
    {
        /// <summary>A GET of a page, with its query; the answer's body and content type are kept.</summary>
        private sealed class PageRequest : SimpleWorkerRequest
        {
            internal readonly MemoryStream Sent = new MemoryStream();
            internal string ContentType;
            internal int Status = 200;

            public PageRequest(string page, string query) : base(page, query, new StringWriter()) { }

            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderContentType) ContentType = value;
            }
            public override void SendResponseFromMemory(byte[] data, int length) { Sent.Write(data, 0, length); }
        }

        private sealed class Rows : ChartDataSourceBase
        {
            public override DataTable GetData()
            {
                var table = new DataTable();
                table.Columns.Add("month");
                table.Columns.Add("amount", typeof(decimal));
                table.Rows.Add("1月", 10m);
                table.Rows.Add("2月", 30m);
                return table;
            }
        }

        private static HttpContext NewContext(PageRequest request, HttpSessionStateContainer session)
        {
            var context = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            return context;
        }

        private static HttpSessionStateContainer NewSession()
        {
            return new HttpSessionStateContainer("s1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        private static HttpSessionState State(HttpSessionStateContainer session)
        {
            return NewContext(new PageRequest("Ui.gspx", ""), session).Session;
        }

        /// <summary>A page of the given body, run as GspxHandler.Render runs it, with the variables a controller would set.</summary>
        private static string Render(string body, IDictionary<string, object> vars = null, HttpSessionStateContainer session = null, string pageAttributes = "")
        {
            string xml = "<Page xmlns=\"Galbenia.Content\" xmlns:u=\"Galbenia.UI\" xmlns:c=\"Galbenia.Core\" Title=\"T\"" + pageAttributes + ">" + body + "</Page>";
            Platform.Init();
            HttpContext context = NewContext(new PageRequest("Ui.gspx", ""), session ?? NewSession());
            TagScript script = TagScript.Parse(new StringReader(xml), "Ui.gspx");
            var scriptContext = new ScriptContext(context, new PageInfo("Ui.gspx"));
            foreach (var pair in vars ?? new Dictionary<string, object>()) scriptContext[pair.Key] = pair.Value;
            var writer = new HtmlTextWriter(new StringBuilder(), false);
            script.Run(scriptContext, writer);
            // The page's id is a hash of its path: "test" stands for it, as in a page run outside a host.
            PageId = Regex.Match(writer.Buffer, "getForm\\(\"(\\w+)\"").Groups[1].Value;
            return PageId.Length > 0 ? writer.Buffer.Replace(PageId, "test") : writer.Buffer;
        }

        private static string PageId;

        /// <summary>The $create(...) of the control whose client id ends with $id.</summary>
        private static string Create(string html, string id)
        {
            Match m = Regex.Match(html, "\\$create\\(\"[\\w.]+\", \"\\$\\w+\\$" + Regex.Escape(id) + "\", .*?\\);(?=\\$create|if \\(form)");
            Assert.True(m.Success, "no $create for " + id);
            return m.Value;
        }

        private static List<HashObject> Goods()
        {
            return new List<HashObject> {
                new HashObject { { "name", "苹果" }, { "qty", 3 } },
                new HashObject { { "name", "梨" }, { "qty", 5 } },
                new HashObject { { "name", "桃" }, { "qty", 7 } } };
        }

        public class User
        {
            [NotNull, MaxLength(5)]
            public string Name { get; set; }

            public int Age { get; set; }
        }

        [Fact]
        public void ContentTagsRender()
        {
            var rows = new List<HashObject> {
                new HashObject { { "name", "a<b" }, { "ok", true } },
                new HashObject { { "name", "c" }, { "ok", false } } };
            string html = Render(
                "<Block><Table><Tr><Td ColSpan=\"2\">cell</Td></Tr></Table>" +
                "<GridView DataSource=\"${rows}\"><RowNoColumn Caption=\"No\"/><TextColumn Caption=\"Name\" DataField=\"name\"/><CheckBoxColumn DataField=\"ok\"/></GridView>" +
                "<Block Width=\"100\"><Text Value=\"x&amp;y\"/><Link Href=\"http://e/\" Text=\"go\"/></Block></Block>",
                new Dictionary<string, object> { { "rows", rows } });
            Assert.Contains("<td valign=\"middle\" colspan=\"2\">cell</td>", html);
            Assert.Contains("<tr><td valign=\"middle\">1</td><td valign=\"middle\">a&lt;b</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\" checked=\"checked\"></td></tr>", html);
            Assert.Contains("<tr><td valign=\"middle\">2</td><td valign=\"middle\">c</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\"></td></tr>", html);
            Assert.Contains("class=\"Block\" style=\"width:100px;\">x&amp;y<a href=\"http://e/\">go</a></div>", html);
        }

        [Fact]
        public void DataSourceValidationScript()
        {
            string html = Render("<Button/>", new Dictionary<string, object> { { "user", new User { Name = "o'n" } } }, null, " DataSource=\"${user}\"");
            // The data goes in a quoted script string, its quote escaped.
            Assert.Contains("form.dataBind('{\"Name\":\"o\\'n\",\"Age\":0}');", html);
            Assert.Contains("form.setValidationNode(\"\", {\"\": [], childNodes: [{\"Name\": [$createValidator(NotNullValidator),"
                + "$createValidator(MaxLengthValidator, {\"upperBound\":5,\"upperBoundType\":1})]}]});", html);
        }

        [Fact]
        public void ListViewSendsItsItemsAndTemplateControls()
        {
            string html = Render("<ListView ID=\"lv\" DataSource=\"${goods}\" ItemWidth=\"120\" OnItemClick=\"#{ qty.value }\"><ListTemplate>" +
                "<u:DataIndex ID=\"no\"/><DataText ID=\"name\" OnClick=\"show\"/><u:DataCheckBox ID=\"ok\" OnChange=\"changed\"/>" +
                "<DataNumberEdit ID=\"qty\" NumberType=\"PositiveInt\" MaxValue=\"999\"/></ListTemplate></ListView>",
                new Dictionary<string, object> { { "goods", Goods() } });
            Assert.Contains("<div class=\"UI_ListLayout\"><span class=\"DataText\" _id=\"$test$no\"></span>" +
                "<a href=\"javascript:;\" class=\"DataText\" _id=\"$test$name\" style=\"cursor:pointer;\"></a>", html);
            Assert.Contains("class=\"UI_ListItem\" style=\"display:none;\"", html);
            Assert.Contains("/Galbenia.Web/js/controlsEx.js", html);
            string create = Create(html, "lv");
            Assert.StartsWith("$create(\"Sys.UI.ListView\", \"$test$lv\", {\"guid\":\"test$lv\",\"configID\":0,\"itemWidth\":120,", create);
            Assert.Contains("\"dataSource\":[{\"name\":\"苹果\",\"qty\":3},{\"name\":\"梨\",\"qty\":5},{\"name\":\"桃\",\"qty\":7}]", create);
            // Each template control's create params: its events as script text, added after its own properties too.
            Assert.Contains("{\"type\":\"Sys.UI.DataText\",\"properties\":{\"isMemo\":false},\"events\":{\"click\":\"show\"},\"id\":\"$test$name\"}", create);
            Assert.Contains("{\"type\":\"Sys.UI.DataCheckBox\",\"properties\":{},\"events\":{\"change\":\"changed\"},\"id\":\"$test$ok\"}", create);
            Assert.Contains("{\"type\":\"Sys.UI.DataNumberEdit\",\"properties\":{\"numberType\":2,\"decimalPrecision\":3,\"maxValue\":999.0,\"focusText\":false}", create);
            Assert.EndsWith("{\"itemClick\": function(sender) {var form=sender.get_form(); form.qty.get_value();}});", create);
        }

        [Fact]
        public void DropDownsSendTheirItems()
        {
            string html = Render("<Block><u:DropDownColumn ID=\"unit\" DataSource=\"${units}\" DefaultValue=\"1\"/>" +
                "<u:DropDownCheckColumn ID=\"tags\" ListItems=\"新,热,9=旧\"><u:ListItem Text=\"全部\" Value=\"all\"/></u:DropDownCheckColumn>" +
                "<u:ColorDropDownColumn ID=\"color\" Color=\"#FF0000\" DropDownStyle=\"DropDownList\"/><u:ImageDropDownColumn ID=\"icon\" ImageHeight=\"20\"/></Block>" +
                "<u:ImageDropDownEdit ID=\"img\" ImageWidth=\"20\"/><u:ColorDropDownEdit ID=\"bg\" Text=\"#fff\"/>",
                new Dictionary<string, object> { { "units", new Dictionary<int, string> { { 1, "个" }, { 2, "箱" } } } });
            Assert.Equal("$create(\"Sys.UI.DropDownColumn\", \"$test$unit\", {\"filterType\":1,\"items\":[{\"value\":\"1\",\"text\":\"个\"},{\"value\":\"2\",\"text\":\"箱\"}]," +
                "\"dataValueField\":\"value\",\"dataTextField\":\"text\",\"defaultValue\":\"1\"}, {});", Create(html, "unit"));
            Assert.Contains("{\"items\":[{\"value\":\"all\",\"text\":\"全部\"},{\"value\":0,\"text\":\"新\"},{\"value\":1,\"text\":\"热\"},{\"value\":9,\"text\":\"旧\"}]", Create(html, "tags"));
            Assert.Contains("\"dropDownStyle\":1,\"color\":\"#FF0000\"", Create(html, "color"));
            Assert.Contains("{\"width\":42,\"imageHeight\":20}", Create(html, "icon"));
            Assert.Contains("<input id=\"$test$img\" type=\"image\" src=\"/Galbenia.Web/skins/blank.gif\" style=\"width:45px;\" />", html);
            Assert.Contains("<input id=\"$test$bg\" type=\"text\" value=\"#fff\" />", html);
        }

        [Fact]
        public void PagersSendTheFirstPageAndKeepTheirSourceInTheSession()
        {
            var session = NewSession();
            var source = new ListSource(Goods());
            var listSource = new ListSource(Goods());
            string html = Render("<u:Pager ID=\"pg\" DataSource=\"${src}\" PageSize=\"2\" Target=\"grid\" ShowAll=\"false\"/>" +
                "<ListView ID=\"lv\" DataSource=\"${list}\" PageSize=\"2\" Pager=\"TopAndBottom\"><ListTemplate><DataText ID=\"name\"/></ListTemplate></ListView>",
                new Dictionary<string, object> { { "src", source }, { "list", listSource } }, session);
            Assert.Contains("$create(\"Sys.UI.Pager\", \"$test$pg\", {\"pageSize\":2,\"target\":\"grid\",", html);
            Assert.Contains("\"itemCount\":3,\"itemList\":[{\"name\":\"苹果\",\"qty\":3},{\"name\":\"梨\",\"qty\":5}],\"hasDataSource\":true", Create(html, "pg"));
            Assert.NotNull(State(session)["pi_$" + PageId + "$pg"]);
            Assert.Equal("$" + PageId + "$pg", source.PagerId);
            Assert.Equal("s1", source.SessionID);
            // The list embeds its first page only; its two pagers take it as target.
            Assert.Contains("\"pagerId\":\"lv_pager1\",\"dataSource\":[{\"name\":\"苹果\",\"qty\":3},{\"name\":\"梨\",\"qty\":5}],", Create(html, "lv"));
            Assert.Contains("<div id=\"$test$lv_pager2\" class=\"ListPager ListTopPager\"></div><div id=\"$test$lv\"", html);
            Assert.Contains("</div><div id=\"$test$lv_pager1\" class=\"ListPager ListBottomPager\"></div>", html);
            Assert.Equal("$create(\"Sys.UI.ListPager\", \"$test$lv_pager1\", {\"pageSize\":2,\"target\":\"$test$lv\",\"showQueryTips\":false,\"itemCount\":3}, {});",
                Create(html, "lv_pager1"));
        }

        [Theory]
        [InlineData(null, 4)]
        [InlineData("1010", 20)]
        public void ListViewPageSizeFollowsTheClientWidth(string clientWidth, int pageSize)
        {
            // Rows times the items that fit the width (ItemWidth + ItemMargin + 1 each); no width keeps PageSize.
            string html = Render("<ListView ID=\"lv\" DataSource=\"${src}\" PageSize=\"4\" DefaultRowCount=\"2\" ItemWidth=\"100\" Pager=\"Bottom\"><ListTemplate/></ListView>",
                new Dictionary<string, object> { { "src", new ListSource(Goods()) }, { "ClientWidth", clientWidth } });
            Assert.Contains("$create(\"Sys.UI.ListPager\", \"$test$lv_pager1\", {\"pageSize\":" + pageSize + ",", html);
        }

        [Theory]
        [InlineData("<ListView ID=\"lv\" DataSource=\"${src}\"><ListTemplate/></ListView>", "只有翻页的ListView才支持 IPagerDataSource")]
        [InlineData("<u:Pager DataSource=\"${goods}\"/>", "没有实现 IPagerDataSource 接口")]
        [InlineData("<Button ID=\"b\"/><Button ID=\"b\"/>", "ID“b”已经被")]
        [InlineData("<Block><DataText/></Block>", "inside a ListView")]
        [InlineData("<u:MediaPlayer/>", "“Url”")]
        [InlineData("<u:DropDownEdit><u:ListItem Value=\"1\"/></u:DropDownEdit>", "“Text”")]
        [InlineData("<Button><u:Report/></Button>", "ReportName 或 ReportNumber")]
        [InlineData("<Block><u:ReportField Name=\"x\"/></Block>", "MasterFields 或 DetailFields")]
        [InlineData("<Button OnClick=\"#{}\"/>", "内联事件脚本“#{}”语法错")]
        [InlineData("<Button OnClick=\"#{ a.b\"/>", "内联事件脚本“#{ a.b”语法错")]
        [InlineData("<Block><HExpandCheckBoxColumn/></Block>", "<HListCheckBoxColumn>")]
        public void ControlRulesRefuse(string body, string message)
        {
            var e = Assert.ThrowsAny<Exception>(() => Render(body, new Dictionary<string, object> { { "src", new ListSource(Goods()) }, { "goods", Goods() } }));
            Assert.Contains(message, e.ToString());
        }

        [Fact]
        public void ChartImageDrawsTheSessionsChartParams()
        {
            var session = NewSession();
            string html = Render("<Chart ID=\"ch\" Mode=\"Bar\" Title=\"销售\" Color=\"#00FF00\" Width=\"240\" Height=\"160\" DataSource=\"${data}\"/>",
                new Dictionary<string, object> { { "data", new Rows() } }, session);
            Assert.Contains("<img src=\"/_Sys/UI/Chart/Image.gspx?ID=$test$ch\" id=\"$test$ch\" style=\"width:240px;height:160px;\" />", html);
            Assert.Contains("$create(\"Sys.UI.Chart\", \"$test$ch\", {\"mode\":0,\"isValueVisible\":true}, {});", html);

            var request = new PageRequest("_Sys/UI/Chart/Image.gspx", "ID=$" + PageId + "$ch");
            HttpContext context = NewContext(request, session);
            var pageInfo = new PageInfo("_Sys/UI/Chart/Image.gspx");
            GspxHandler.Render(context, pageInfo, TagScript.Load(pageInfo));
            context.Response.Flush();
            Assert.Equal("image/png", request.ContentType);
            request.Sent.Position = 0;
            using (var image = new Bitmap(request.Sent))
            {
                Assert.Equal(new Size(240, 160), image.Size);
                // The chart's Color fills the pane around the drawing.
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), image.GetPixel(2, 2).ToArgb());
            }

            var missing = new PageRequest("_Sys/UI/Chart/Image.gspx", "ID=none");
            context = NewContext(missing, session);
            GspxHandler.Render(context, pageInfo, TagScript.Load(pageInfo));
            Assert.Equal(404, context.Response.StatusCode);
        }

        [Fact]
        public void BlocksAndExtendedControlsRender()
        {
            string html = Render("<HintBlock ID=\"hint\" For=\"btn\" Wait=\"300\">h</HintBlock><u:PopupBlock ID=\"pop\"><Button ID=\"btn\"/></u:PopupBlock>" +
                "<u:InnerBlock ID=\"inner\">i</u:InnerBlock><u:ProgressBar ID=\"bar\" Value=\"40\" MaxValue=\"80\" Width=\"200\"/>" +
                "<u:MediaPlayer ID=\"music\" Url=\"a.mp3\"/><u:ECharts ID=\"chart\" DataSource=\"${series}\" Height=\"100\"/>" +
                "<u:ImageCropper ID=\"crop\" Width=\"300\" Opacity=\"60\"/><CheckBox ID=\"ok\" Text=\"好\" Checked=\"true\" CssClass=\"c\"/>",
                new Dictionary<string, object> { { "series", new[] { new HashObject { { "type", "bar" }, { "data", new[] { 1, 2 } } } } } });
            Assert.Contains("<div id=\"$test$hint\" style=\"display:none;\">h</div>", html);
            Assert.Contains("<div id=\"$test$pop\" style=\"position:absolute;left:-3000px;\"><input id=\"$test$btn\" type=\"button\" /></div>", html);
            Assert.Contains("<div id=\"$test$inner\" class=\"InnerBlock\" style=\"position:absolute;left:-3000px;\">i</div>", html);
            Assert.Contains("<div id=\"$test$bar\" class=\"ProgressBar\" style=\"width:200px;\"></div>", html);
            Assert.Contains("<div id=\"$test$music\"><embed autostart=\"true\" loop=\"false\" width=\"0\" height=\"0\" src=\"/a.mp3\"></div>", html);
            Assert.Contains("<div class=\" ChkBoxStyle c\"><input id=\"$test$ok\" type=\"checkbox\" checked=\"checked\" value=\"true\" /><label for=\"$test$ok\">好</label></div>", html);
            Assert.Equal("$create(\"Sys.UI.HintBlock\", \"$test$hint\", {\"supportsLayout\":false,\"for\":\"btn\",\"wait\":\"300\"}, {});", Create(html, "hint"));
            Assert.Equal("$create(\"Sys.UI.ProgressBar\", \"$test$bar\", {\"maxValue\":80,\"value\":40}, {});", Create(html, "bar"));
            Assert.Equal("$create(\"Sys.UI.ECharts\", \"$test$chart\", {\"dataSource\":[{\"type\":\"bar\",\"data\":[1,2]}]}, {});", Create(html, "chart"));
            Assert.Equal("$create(\"Sys.UI.ImageCropper\", \"$test$crop\", {\"opacity\":60,\"width\":300}, {});", Create(html, "crop"));
            Assert.Contains("\"$test$music\", {\"url\":\"a.mp3\"}", html);
        }

        [Fact]
        public void ReportActionBindsToItsButton()
        {
            string html = Render("<Button ID=\"print\" Text=\"打印\"><u:Report ReportName=\"订单\" Grid=\"lines\" AllowExport=\"true\" OnGetDetailData=\"detail\">" +
                "<u:MasterFields><u:ReportField Name=\"单号\" Value=\"${no}\"/></u:MasterFields>" +
                "<u:DetailFields><u:ReportField Name=\"数量\" DataField=\"qty\" Type=\"Number\" Visible=\"false\"/></u:DetailFields></u:Report></Button>",
                new Dictionary<string, object> { { "no", 1001 } });
            Assert.Contains("<input id=\"$test$print\" type=\"button\" value=\"打印\" />", html);
            Assert.Contains("/Galbenia.Web/js/controlsEx.js", html);
            Assert.Equal("$create(\"Sys.UI.Actions.ReportPlatform\", \"$test$print_ReportPlatform1\", {\"controlId\":\"print\",\"id\":\"$test$print_ReportPlatform1\"," +
                "\"formUrl\":\"/_Sys/UI/Report/Report.gspx\",\"gridId\":\"lines\",\"reportName\":\"订单\"," +
                "\"masterFields\":[{\"name\":\"单号\",\"size\":0,\"dataField\":null,\"value\":1001,\"hidden\":false,\"after\":null,\"isFooter\":false,\"columnType\":\"\"}]," +
                "\"detailFields\":[{\"name\":\"数量\",\"size\":0,\"dataField\":\"qty\",\"value\":null,\"hidden\":true,\"after\":null,\"isFooter\":false,\"columnType\":\"Number\"}]," +
                "\"allowPrint\":false,\"allowExport\":true,\"defaultUseNewDesignForm\":true,\"cookie\":\"ASP.NET_SessionId=s1\",\"setupUrl\":\"/_Sys/UI/Report/Setup.gspx\"}, " +
                "{\"getDetailData\": detail});", Create(html, "print_ReportPlatform1"));

            // The formUrl: the report page embedded in Galbenia.Web, which reads the action's data from its opener.
            var pageInfo = new PageInfo("_Sys/UI/Report/Report.gspx");
            string page = GspxHandler.Render(NewContext(new PageRequest("_Sys/UI/Report/Report.gspx", "id=x"), NewSession()), pageInfo, TagScript.Load(pageInfo));
            Assert.Contains("<title>报表</title>", page);
            Assert.Contains("<div id=\"report\"></div>", page);
            Assert.Contains("._reportData;", page);
        }

        [Fact]
        public void GridColumnsRenderFromTheirRows()
        {
            var items = new HExpandColumnItemCollection();
            items.Add("mon", "一");
            items.Add("tue", "二");
            var rows = new List<HashObject> {
                new HashObject { { "name", "甲" }, { "mon", true }, { "tue", false }, { "locked", true } },
                new HashObject { { "name", "乙" }, { "mon", null }, { "tue", true }, { "locked", false } } };
            string html = Render("<Block><GridView DataSource=\"${rows}\"><TextColumn Caption=\"名\" DataField=\"name\" TextAlign=\"Right\" Width=\"60\"/>" +
                "<CheckBoxColumn Caption=\"锁\" DataField=\"locked\" ReadOnlyField=\"locked\"/><HExpandCheckBoxColumn Items=\"${items}\" Width=\"30\"/></GridView></Block>" +
                "<Block><u:SearchEditColumn ID=\"find\" Grid=\"g\" Interval=\"300\" OnSearch=\"#{ find.text }\"/></Block>",
                new Dictionary<string, object> { { "rows", rows }, { "items", items } });
            Assert.Contains("<td class=\"GridViewHeader\" width=\"30\" align=\"center\">一&nbsp;<span><a href=\"javascript:void(0)\" command=\"Modify\">" +
                "<img src=\"/images/icons/colEdit.gif\" title=\"修改\" /></a><a href=\"javascript:void(0)\" command=\"Delete\"><img src=\"/images/icons/colDel.gif\" title=\"删除\" /></a></span></td>", html);
            Assert.Contains("<tr><td width=\"60\" align=\"right\" valign=\"middle\">甲</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\" disabled=\"disabled\" checked=\"checked\"></td>" +
                "<td width=\"30\" align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\" checked=\"checked\"></td>" +
                "<td width=\"30\" align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\"></td></tr>", html);
            Assert.Contains("<tr><td align=\"right\" valign=\"middle\">乙</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\"></td>" +
                "<td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\"></td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\" checked=\"checked\"></td></tr>", html);
            Assert.Equal("$create(\"Sys.UI.SearchEditColumn\", \"$test$find\", {\"targetGrid\":\"g\",\"interval\":300}, " +
                "{\"search\": function(sender) {var form=sender.get_form(); form.find.get_text();}});", Create(html, "find"));
        }

        [Fact]
        public void ClientFilesTheControlsNameAreServed()
        {
            string html = Render("<ListView ID=\"lv\"><ListTemplate/></ListView><u:ECharts/><u:ImageCropper/>");
            var names = new HashSet<string>(typeof(PageTag).Assembly.GetManifestResourceNames());
            MatchCollection scripts = Regex.Matches(html, "src=\"/Galbenia\\.Web/(js/[\\w.-]+\\.js)");
            Assert.Equal(6, scripts.Count);
            foreach (Match m in scripts) Assert.Contains("Galbenia.Web." + m.Groups[1].Value.Replace('/', '.'), names);
            foreach (string file in new[] { "grid.js", "content.js" }) Assert.Contains("Galbenia.Web.js." + file, names);
        }

        [Fact]
        public void ListViewTakesTheUsersStoredPageSize()
        {
            const string list = "<ListView ID=\"stored\" DataSource=\"${src}\" MaxPageSize=\"50\" ConfigID=\"3\" Pager=\"Bottom\"><ListTemplate/></ListView>";
            var vars = new Dictionary<string, object> { { "src", new ListSource(Goods()) } };
            Render(list, vars);
            new PanelConfigJsonFileStore().SaveData(PageId + "$stored_3", new HashObject { { "PageSize", 25 } });
            Assert.Contains("$create(\"Sys.UI.ListPager\", \"$test$stored_pager1\", {\"pageSize\":25,", Render(list, vars));
        }

        [Fact]
        public void UnknownSkinFallsBackToGalbeniaWebsPath()
        {
            var session = NewSession();
            Render("<c:MakeSkin Name=\"noSuchSkin\"/>", null, session);
            Assert.Equal("noSuchSkin", UserSkinInfo.GetSkinName(State(session)));
            // The user's next pages link the skin where Galbenia.Web keeps its own.
            string html = Render("", null, session);
            Assert.Contains("<body class=\"noSuchSkin\">", html);
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/Galbenia.Web/skins/noSuchSkin/skin.css\" />", html);
            Assert.Contains("src=\"/Galbenia.Web/skins/noSuchSkin/skin.js\"", html);
        }

        [Fact]
        public void GridConfigSavedAndReadBackForTheUser()
        {
            Platform.Init();
            var session = NewSession();
            State(session)["UserId"] = "u7";
            // The store reads the user from the request's session (the settings are read before there is one).
            IGridConfigStoreProvider store = GridConfig.CreateDefaultStore("UserId");
            GridConfig.RegisterStoreProvider(store);
            HttpContext old = HttpContext.Current;
            HttpContext.Current = NewContext(new PageRequest("Ui.gspx", ""), session);
            try
            {
                store.SaveData("page$grid", new GridConfigData { { "pageSize", 30 }, { "columns", new[] { "name", "qty" } } });
                GridConfigData read = GridConfig.LoadData("page$grid");
                Assert.Equal(30L, read["pageSize"]);
                Assert.Equal("[\"name\",\"qty\"]", read["columns"].ToString().Replace(" ", "").Replace("\r", "").Replace("\n", ""));
                string configKey;
                Assert.True(File.Exists(UIConfigJsonFileStoreBase.GetConfigFilename("grid", null, "u7", "page$grid", out configKey)));
                State(session)["UserId"] = "u8";
                Assert.Null(GridConfig.LoadData("page$grid"));
            }
            finally
            {
                HttpContext.Current = old;
            }
        }
    }
}
