namespace Galbenia.Web.Script.UI
{
    public class IMStatusTag : BlockControl
    {
    }
}
