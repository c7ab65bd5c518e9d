using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;Include Src="part.gspx"/&gt;: runs another script in this page's context, as if its content
    /// stood here. Src is relative to this script's folder, or "~/..." from the site's root.
    /// </summary>
    public class IncludeTag : Tag
    {
        private string src;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(src))
            {
                throw new MissingAttributeException("Src");
            }
            TagScript script = RunTag.LoadScript(RunTag.ResolvePath(context, src));
            context.PushTag(this);
            try
            {
                script.Run(context, writer);
            }
            finally
            {
                context.PopTag();
            }
        }

        public string Src
        {
            get { return src; }
            set { src = value; }
        }
    }
}
