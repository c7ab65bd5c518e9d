namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// &lt;Style&gt;css&lt;/Style&gt;: a style block in the page's head.
    /// </summary>
    public class Style : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            PageTag page = GetParent<PageTag>() ?? (PageTag)context.RootTag;
            page.AddStyleBlock(GetBodyText(false));
        }
    }
}
