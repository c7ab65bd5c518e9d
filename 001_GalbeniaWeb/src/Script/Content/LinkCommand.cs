/*
 * Writes one anchor that carries Command in a command attribute. Its content comes in a fixed
 * order: the icon, then the encoded Text, then the body.
 */
using System.Web;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A command link: an icon (or Text) whose click runs Command on the client.
    /// </summary>
    public class LinkCommand : ContentTag
    {
        public string Command { get; set; }

        public string IconSrc { get; set; }

        public string IconHint { get; set; }

        public string Text { get; set; }

        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginA();
            // The href never navigates, so clicking stays on the page.
            writer.WriteHrefAttribute("javascript:void(0)");
            writer.WriteAttribute("command", Command);
            writer.WriteClassAttribute(CssClass);
            // No img tag is written when IconSrc is empty; IconSrc goes through ConvertUrl like a
            // Link's Href, and IconHint becomes the title.
            if (!string.IsNullOrEmpty(IconSrc))
            {
                writer.WriteBeginImg();
                writer.WriteSrcAttribute(context.ConvertUrl(IconSrc));
                writer.WriteTitleAttribute(IconHint);
                writer.WriteEndInlineTag();
            }
            if (Text != null)
            {
                writer.WriteText(HttpUtility.HtmlEncode(Text));
            }
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
