/*
 * Checks that a WebService tag names both an assembly and a type, throwing for the first one
 * missing, then has the enclosing page tag, or else the root tag cast to PageTag, register the
 * service's script include.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// &lt;WebService Assembly=".." Type=".."/&gt;: loads the client proxy of a web service.
    /// </summary>
    public class WebServiceTag : Tag
    {
        public string Assembly { get; set; }

        public string Type { get; set; }

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(Assembly))
            {
                throw new MissingAttributeException("Assembly");
            }
            if (string.IsNullOrEmpty(Type))
            {
                throw new MissingAttributeException("Type");
            }
            PageTag page = GetParent<PageTag>() ?? (PageTag)context.RootTag;
            page.RegiserWebServiceScriptInclude(Assembly, Type);
        }
    }
}
