/*
 * An empty BlockControl subclass that takes all of its behavior from the base.
 */
namespace Galbenia.Web.Script.UI
{
    public class VPanel : BlockControl
    {
    }
}
