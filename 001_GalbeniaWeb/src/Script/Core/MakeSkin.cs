using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;MakeSkin Name="..."/&gt;: makes the named skin the user's (kept in the session, where
    /// UserSkinInfo reads it, so the user's next pages show it) and this page's.
    /// </summary>
    public class MakeSkin : Tag
    {
        private string name;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new MissingAttributeException("Name");
            }
            if (context.Session != null)
            {
                context.Session[UserSkinInfo.SessionKey] = name;
            }
            PageTag page = context.RootTag as PageTag;
            if (page != null)
            {
                page.SkinName = name;
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
