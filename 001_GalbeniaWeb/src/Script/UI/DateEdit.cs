/*
 * A TextEdit subclass with no members of its own; its client type name is DateEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class DateEdit : TextEdit
    {
    }
}
