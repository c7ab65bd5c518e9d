/*
 * Writes a div with CssClass and Style, runs the body inside it and closes it; subclasses that add
 * nothing render the same way.
 */
namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A &lt;div&gt; around its body.
    /// </summary>
    public class Group : ContentTag
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(CssClass);
            writer.WriteStyleAttribute(Style.Value);
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
