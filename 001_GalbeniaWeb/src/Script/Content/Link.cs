/*
 * Writes one anchor whose href is resolved by context.ConvertUrl, with optional target, class and
 * style.
 */
using System.Web;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// &lt;a href=Href target=Target&gt;Text or body&lt;/a&gt;; "~/" in Href is the site root.
    /// </summary>
    public class Link : ContentTag
    {
        public string Href { get; set; }

        public string Target { get; set; }

        public string Text { get; set; }

        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginA();
            // An empty or missing Href becomes javascript:void(0), so the link stays on the page.
            writer.WriteHrefAttribute(string.IsNullOrEmpty(Href) ? "javascript:void(0)" : context.ConvertUrl(Href));
            writer.WriteAttribute("target", Target);
            writer.WriteClassAttribute(CssClass);
            writer.WriteStyleAttribute(Style.Value);
            // Text is HTML-encoded and written before the body; both end up inside the same
            // anchor.
            if (Text != null)
            {
                writer.WriteText(HttpUtility.HtmlEncode(Text));
            }
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
