/*
 * Gives CustomCheckBox the input type checkbox and the client type name CheckBox.
 */
namespace Galbenia.Web.Script.UI
{
    public class CheckBox : CustomCheckBox
    {
        protected override string GetInputTypeName()
        {
            return "checkbox";
        }

        protected override string GetScriptTypeName()
        {
            return "CheckBox";
        }
    }
}
