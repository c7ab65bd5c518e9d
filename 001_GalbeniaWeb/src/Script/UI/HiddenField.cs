namespace Galbenia.Web.Script.UI
{
    public class HiddenField : BlockControl
    {
    }
}
