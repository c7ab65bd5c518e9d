/*
 * Renders a one-line input with its type, Text as the value, and a readonly attribute when
 * ReadOnly is set, then closes it.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A one-line text input.
    /// </summary>
    public class TextEdit : CustomInput
    {
        protected override string GetScriptTypeName()
        {
            // Each subclass gets its own class name as its client type, for example PasswordEdit
            // or DateEdit.
            return GetType().Name;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteValueAttribute(Text);
            if (ReadOnly)
            {
                writer.WriteAttribute("readonly", "readonly");
            }
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
        }

        public int Width
        {
            get { return Style.Width; }
            set { Style.Width = value; }
        }
    }
}
