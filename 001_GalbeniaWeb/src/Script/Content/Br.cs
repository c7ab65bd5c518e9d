/*
 * Writes a lone self-closing br tag, with no class, style or body.
 */
namespace Galbenia.Web.Script.Content
{
    public class Br : ContentTag
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("br");
            writer.WriteEndInlineTag();
        }
    }
}
