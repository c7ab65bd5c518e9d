using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Core
{
    /// <summary>&lt;MakeSkin Name="..."/&gt;: the page is made with the named skin.</summary>
    public class MakeSkin : Tag
    {
        private string name;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new MissingAttributeException("Name");
            }
            PageTag page = context.RootTag as PageTag;
            if (page == null)
            {
                throw new ScriptTagException("<MakeSkin> 必须在 <Page> 中");
            }
            page.SkinName = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
