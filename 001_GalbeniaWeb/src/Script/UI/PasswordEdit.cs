/*
 * A TextEdit whose input renders with type password instead of text.
 */
namespace Galbenia.Web.Script.UI
{
    public class PasswordEdit : TextEdit
    {
        protected override string GetInputTypeName()
        {
            return "password";
        }
    }
}
