/*
 * A TextEdit subclass with no members; its client type name is TimeEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class TimeEdit : TextEdit
    {
    }
}
