/*
 * Progress bar control with client script type and CSS class "ProgressBar". InitScript sends
 * maxValue, value, showValue and text to the client script; the third arguments match the
 * initializers 100, 0 and true. Width and Height are stored in the Style, not in fields. Rendering
 * wraps the child blocks in a div.
 */
using System;
using Galbenia.Collection;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Progress bar control.
    /// </summary>
    [ChildType(TypeName = "Control")]
    public class ProgressBar : WebControlEx
    {
        protected override string GetScriptTypeName()
        {
            return "ProgressBar";
        }
        protected override string GetCssClass()
        {
            return "ProgressBar";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("maxValue", this._maxValue, 100);
            // Value is not checked against MaxValue here; for example Value 150 with MaxValue 100
            // is passed as is.
            AddScriptProperty("value", this._value, 0);
            AddScriptProperty("showValue", this._showValue, true);
            AddScriptProperty("text", this._text);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            //You can output any valid markup.
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // Base rendering comes first, then the children, then the closing tag for the div
            // opened in BeginRender.
            base.EndRender(writer);
            //We invoke any child blocks.
            this.InvokeBody(writer);

            writer.WriteEndTag();
        }
        /// <summary>
        /// These properties read and write Style directly, so setting Width or Height changes the
        /// control's style.
        /// </summary>
        public int Width { get { return this.Style.Width; } set { this.Style.Width = value; } }
        public int Height { get { return this.Style.Height; } set { this.Style.Height = value; } }
        private int _value;
        public int Value { get { return this._value; } set { this._value = value; } }
        private int _maxValue = 100;
        public int MaxValue { get { return this._maxValue; } set { this._maxValue = value; } }
        private string _text;
        public string Text { get { return this._text; } set { this._text = value; } }
        private bool _showValue = true;
        public bool ShowValue { get { return this._showValue; } set { this._showValue = value; } }
    }
}
