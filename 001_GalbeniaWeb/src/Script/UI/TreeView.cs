/*
 * A BlockControl subclass that declares no members of its own.
 */
namespace Galbenia.Web.Script.UI
{
    public class TreeView : BlockControl
    {
    }
}
