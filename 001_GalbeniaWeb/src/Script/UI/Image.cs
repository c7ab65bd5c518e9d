/*
 * Renders an img element: BeginRender opens it, Render checks Src and writes the converted source
 * attribute, and EndRender closes it.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An &lt;img&gt;.
    /// </summary>
    public class Image : WebControl
    {
        private string src;

        /// <summary>An image tag without a source is refused.</summary>
        public static void CheckImageSrc(string src)
        {
            // A null, empty or whitespace-only source such as "  " throws a
            // MissingAttributeException naming Src.
            if (string.IsNullOrEmpty(src) || src.Trim().Length == 0)
            {
                throw new MissingAttributeException("Src");
            }
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginImg();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The check runs before base.Render, so a missing source fails before any of the tag's
            // attributes are written.
            CheckImageSrc(src);
            base.Render(writer);
            writer.WriteSrcAttribute(context.ConvertUrl(src));
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
        }

        public string Src
        {
            get { return src; }
            set { src = value; }
        }
    }
}
