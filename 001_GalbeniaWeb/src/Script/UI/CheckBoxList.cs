/*
 * A BlockControl adding nothing: a div around its body, client type CheckBoxList.
 */
namespace Galbenia.Web.Script.UI
{
    public class CheckBoxList : BlockControl
    {
    }
}
