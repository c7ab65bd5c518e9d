namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// &lt;Title&gt;text&lt;/Title&gt;: the page's title (the Text attribute, else the body).
    /// </summary>
    public class Title : Tag
    {
        public string Text { get; set; }

        public override void DoTag(HtmlTextWriter writer)
        {
            PageTag page = GetParent<PageTag>() ?? (PageTag)context.RootTag;
            page.Title = Text ?? GetBodyText(false).Trim();
        }
    }
}
