namespace Galbenia.Web.Script.Doc
{
    /// <summary>
    /// The "Galbenia.Doc" tag library.
    /// </summary>
    public class DocTagLibrary : TagLibrary
    {
        public DocTagLibrary()
        {
            RegisterTag(typeof(SimpleHtmlTag));
        }
    }
}
