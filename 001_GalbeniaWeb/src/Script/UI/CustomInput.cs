/*
 * Base of the input controls: BeginRender opens an input element after the base markup, and
 * subclasses such as TextEdit then write its type and value attributes and close it.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An &lt;input&gt; control: BeginRender opens it; subclasses write its type and close it.
    /// </summary>
    public abstract class CustomInput : WebControl
    {
        private bool readOnly;
        private string text;

        protected virtual string GetInputTypeName()
        {
            return "text";
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginInput();
        }

        protected override void InitScript()
        {
            base.InitScript();
            // A null Text adds nothing, because AddScriptProperty skips null values, so the client
            // keeps its own default.
            AddScriptProperty("text", text);
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
