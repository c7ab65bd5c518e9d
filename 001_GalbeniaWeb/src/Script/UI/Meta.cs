namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// &lt;Meta Name=".." Content=".."/&gt;: a meta element in the page's head.
    /// </summary>
    public class Meta : Tag
    {
        public string Name { get; set; }

        public string Content { get; set; }

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new MissingAttributeException("Name");
            }
            PageTag page = GetParent<PageTag>() ?? (PageTag)context.RootTag;
            page.Metas[Name] = Content;
        }
    }
}
