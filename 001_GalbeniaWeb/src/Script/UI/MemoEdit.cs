/*
 * A TextEdit subclass with no members; its client type name is MemoEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class MemoEdit : TextEdit
    {
    }
}
