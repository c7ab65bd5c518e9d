/*
 * A Button subtype with no members of its own; renders as Button.
 */
namespace Galbenia.Web.Script.UI
{
    public class CancelButton : Button
    {
    }
}
