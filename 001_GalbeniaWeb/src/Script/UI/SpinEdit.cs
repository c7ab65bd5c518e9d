/*
 * A NumberEdit subclass with no members; its client type name is SpinEdit.
 */
namespace Galbenia.Web.Script.UI
{
    public class SpinEdit : NumberEdit
    {
    }
}
