namespace Galbenia.Web.Script.UI
{
    public class HtmlPanel : BlockControl
    {
    }
}
