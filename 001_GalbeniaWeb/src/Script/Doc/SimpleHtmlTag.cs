namespace Galbenia.Web.Script.Doc
{
    /// <summary>
    /// A documentation tag allowed directly in a page; it renders its body in place.
    /// </summary>
    public class SimpleHtmlTag : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            InvokeBody(writer);
        }
    }
}
