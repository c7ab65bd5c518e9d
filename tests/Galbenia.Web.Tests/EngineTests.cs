using System.Collections.Generic;
using System.IO;
using System.Text;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>The script engine's rules, on scripts parsed and run as the page handler does, without a request.</summary>
    public class EngineTests
    {
        /// <summary>
        /// Core tags are unprefixed and Content tags use "t:".
        /// </summary>
        const string Core = "<Galbenia xmlns=\"Galbenia.Core\" xmlns:t=\"Galbenia.Content\">";

        static string Run(string body, ScriptContext context = null)
        {
            TagScript script = TagScript.Parse(new StringReader(Core + body + "</Galbenia>"), "t.gspx");
            var builder = new StringBuilder();
            var writer = new HtmlTextWriter(builder, false);
            // The null HttpContext means the script runs without a request.
            script.Run(context ?? new ScriptContext(null, new PageInfo("t.gspx")), writer);
            return writer.Buffer;
        }

        [Theory]
        [InlineData("<Set Var=\"x\" Value=\"1\"/>${x}<Remove Var=\"x\"/>[${x}]", "1[]")]
        [InlineData("<Set Var=\"x\">a<b>b</b></Set>${x}", "a<b>b</b>")]
        [InlineData("<If Test=\"${true}\">a</If><If Test=\"${false}\">b</If><If Test=\"yes\">c</If>", "ac")]
        [InlineData("<Choose><When Test=\"no\">one</When><When Test=\"${true}\">two</When><When Test=\"yes\">again</When><Otherwise>other</Otherwise></Choose>", "two")]
        [InlineData("<Choose><When Test=\"${false}\">a</When><Otherwise>b</Otherwise></Choose>", "b")]
        [InlineData("<Switch On=\"${'b'}\"><Case Value=\"a\">A</Case><Case Value=\"b\" FallThru=\"true\">B</Case><Case Value=\"c\">C</Case><Default>D</Default></Switch>", "BC")]
        [InlineData("<Switch On=\"x\"><Case Value=\"a\">A</Case><Default>D</Default></Switch>", "D")]
        [InlineData("<ForEach Var=\"i\" Items=\"no, yes ,no\">[${i}]<If Test=\"${i}\"><Break/></If></ForEach>", "[no][yes]")]
        [InlineData("<For Var=\"i\" Begin=\"3\" End=\"1\" Step=\"-1\">${i}</For>", "321")]
        [InlineData("<Set Var=\"go\" Value=\"${true}\"/><While Test=\"${go}\">x<Set Var=\"go\" Value=\"${false}\"/></While>", "x")]
        [InlineData("<div class=\"a ${'b'}\" title=\"${missing}\"><br/>1 &lt; 2</div>", "<div class=\"a b\"><br>1 &lt; 2</div>")]
        [InlineData("<script>if (a &lt; ${'b'} &amp;&amp; c) f(\"x\");</script>", "<script>if (a < b && c) f(\"x\");</script>")]
        [InlineData("<t:Text Value=\"${'&lt;x&gt;'}\"/>", "&lt;x&gt;")]
        public void RunsCoreTagsAndExpressions(string body, string expected)
        {
            Assert.Equal(expected, Run(body));
        }

        [Fact]
        public void ReadsControllerVariablesThroughProperties()
        {
            var context = new ScriptContext(null, new PageInfo("t.gspx"));
            var order = new HashObject { ["No"] = 7, ["Lines"] = new List<string> { "x", "y" } };
            context["order"] = order;
            context["file"] = new FileInfo("/tmp/a.txt");
            // Property names match without regard to case: "no" reads "No".
            Assert.Equal("7 y .txt 2", Run("${order.no} ${order.Lines[1]} ${file.Extension} ${order.Lines.Count}", context));
            // Set on a dictionary replaces an existing key, here on every pass of a loop.
            Assert.Equal("b", Run("<ForEach Var=\"i\" Items=\"a,b\"><Set Target=\"${order}\" Property=\"No\" Value=\"${i}\"/></ForEach>${order.No}", context));
        }

        [Theory]
        [InlineData("\n<If>a</If>", "Test", 2)]
        [InlineData("\n\n<Set Var=\"o\" Value=\"${1}\"/><If Test=\"${o.Nothing}\"/>", "Nothing", 3)]
        [InlineData("\n<Set Name=\"x\"/>", "Name", 2)]
        [InlineData("\n<Set Var=\"x\" Value=\"${a +}\"/>", "${a +}", 2)]
        [InlineData("\n<t:Page><t:Table/></t:Page>", "Table", 2)]
        [InlineData("\n<Case Value=\"a\"/>", "Switch", 2)]
        [InlineData("\n<div><Set Var=\"x\" Value=\"1\"/><Set Target=\"${x}\"/></div>", "property", 2)]
        public void ReportsScriptErrorsWithTheirLocation(string body, string message, int line)
        {
            var error = Assert.ThrowsAny<ScriptException>(() => Run(body));
            Assert.Contains(message, error.Message);
            Assert.Equal(line, error.Location.Line);
            Assert.Contains("t.gspx", error.Message);
        }
    }
}
