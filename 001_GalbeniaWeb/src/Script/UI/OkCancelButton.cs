/*
 * A BlockControl subclass that adds no members of its own.
 */
namespace Galbenia.Web.Script.UI
{
    public class OkCancelButton : BlockControl
    {
    }
}
