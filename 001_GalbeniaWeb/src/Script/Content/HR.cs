/*
 * Writes one self-closing hr tag with CssClass and Style; any body is not run.
 */
namespace Galbenia.Web.Script.Content
{
    public class HR : ContentTag
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("hr");
            writer.WriteClassAttribute(CssClass);
            writer.WriteStyleAttribute(Style.Value);
            writer.WriteEndInlineTag();
        }
    }
}
