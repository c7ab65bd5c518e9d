/*
 * A CustomCheckBox whose input type is radio and whose client object type is RadioButton.
 */
namespace Galbenia.Web.Script.UI
{
    public class RadioButton : CustomCheckBox
    {
        protected override string GetInputTypeName()
        {
            return "radio";
        }

        protected override string GetScriptTypeName()
        {
            return "RadioButton";
        }
    }
}
