/*
 * A DateEdit subclass with no members of its own; its client type name comes out as DateTimeEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class DateTimeEdit : DateEdit
    {
    }
}
