/*
 * A BlockControl subclass with no members of its own.
 */
namespace Galbenia.Web.Script.UI
{
    public class VSpacer : BlockControl
    {
    }
}
