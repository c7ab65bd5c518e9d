/*
 * A TextEdit subclass with no members; its client type name is NumberEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class NumberEdit : TextEdit
    {
    }
}
