using System.Web;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// Text of a script written to the page: XML text HTML-encoded again, CDATA as it is.
    /// </summary>
    internal class TextScript : IScript
    {
        private readonly string html;

        public TextScript(string text, bool encode)
        {
            this.html = encode ? HttpUtility.HtmlEncode(text) : text;
        }

        public IScript Compile()
        {
            return this;
        }

        public void Run(ScriptContext context, HtmlTextWriter writer)
        {
            writer.WriteText(html);
        }
    }
}
