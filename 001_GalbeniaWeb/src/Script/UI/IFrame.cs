namespace Galbenia.Web.Script.UI
{
    public class IFrame : BlockControl
    {
    }
}
