/*
 * A TextEdit subtype with no members of its own; behaves as TextEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class ButtonEdit : TextEdit
    {
    }
}
