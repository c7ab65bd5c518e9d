namespace Galbenia.Web.Script.UI
{
    public class HSpacer : BlockControl
    {
    }
}
