namespace Galbenia.Web.Script.UI
{
    public class HPanel : BlockControl
    {
    }
}
