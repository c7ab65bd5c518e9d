using System.Collections.Generic;
using System.IO;
using System.Text;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Validation.Validators;
using Xunit;

namespace Galbenia.Web.Tests
{
    public class ContentPageTests
    {
        public class User
        {
            [NotNull, MaxLength(5)]
            public string Name { get; set; }

            public int Age { get; set; }
        }

        private static string Render(string body, IDictionary<string, object> vars, string pageAttributes = "")
        {
            string xml = "<c:Page xmlns:c=\"Galbenia.Content\" xmlns:g=\"Galbenia.Core\" Title=\"T\"" + pageAttributes + ">" + body + "</c:Page>";
            TagScript script = TagScript.Parse(new StringReader(xml), "Test.gspx");
            var context = new ScriptContext(null, new PageInfo("Test.gspx"));
            foreach (var pair in vars) context[pair.Key] = pair.Value;
            var builder = new StringBuilder();
            var writer = new HtmlTextWriter(builder, false);
            script.Run(context, writer);
            return writer.Buffer;
        }

        [Fact]
        public void ContentTagsRender()
        {
            var rows = new List<HashObject> {
                new HashObject { { "name", "a<b" }, { "ok", true } },
                new HashObject { { "name", "c" }, { "ok", false } } };
            string html = Render(
                "<c:Block><c:Table><c:Tr><c:Td ColSpan=\"2\">cell</c:Td></c:Tr></c:Table>" +
                "<c:GridView DataSource=\"${rows}\"><c:RowNoColumn Caption=\"No\"/><c:TextColumn Caption=\"Name\" DataField=\"name\"/><c:CheckBoxColumn DataField=\"ok\"/></c:GridView>" +
                "<c:Block Width=\"100\"><c:Text Value=\"x&amp;y\"/><c:Link Href=\"http://e/\" Text=\"go\"/></c:Block></c:Block>",
                new Dictionary<string, object> { { "rows", rows } });
            Assert.Contains("<td valign=\"middle\" colspan=\"2\">cell</td>", html);
            Assert.Contains("<tr><td valign=\"middle\">1</td><td valign=\"middle\">a&lt;b</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\" checked=\"checked\"></td></tr>", html);
            Assert.Contains("<tr><td valign=\"middle\">2</td><td valign=\"middle\">c</td><td align=\"center\" valign=\"middle\"><input type=\"checkbox\" class=\"CheckBox\"></td></tr>", html);
            Assert.Contains("class=\"Block\" style=\"width:100px;\">x&amp;y<a href=\"http://e/\">go</a></div>", html);
        }

        [Fact]
        public void DataSourceValidationScript()
        {
            string html = Render("<c:Button/>", new Dictionary<string, object> { { "user", new User { Name = "ann" } } }, " DataSource=\"${user}\"");
            Assert.Contains("form.setValidationNode(\"\", {\"\": [], childNodes: [{\"Name\": [$createValidator(NotNullValidator),"
                + "$createValidator(MaxLengthValidator, {\"upperBound\":5,\"upperBoundType\":1})]}]});", html);
        }
    }
}
