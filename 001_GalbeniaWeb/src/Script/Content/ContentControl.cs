using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A content control: a web control with no client object unless a subclass names one.
    /// </summary>
    public abstract class ContentControl : WebControlEx
    {
    }
}
