/*
 * Draws a checkbox input inside a wrapping div. BeginRender opens the div with the combined CSS
 * class and style, then clears CssClass and Style so the base input does not repeat them. Render
 * adds the type, checked and value attributes, and EndRender closes the input, writes an optional
 * label and closes the div. InitScript passes readOnly, checked and the click handler to the
 * client script.
 */
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 实现自定义的复选框
    /// </summary>
    public abstract class CustomCheckBox : CustomInput
	{
		private bool _checked;
		private string onClick;
        private string textColor;

		protected override void InitScript()
        {
			base.InitScript();
			AddScriptProperty("readOnly",ReadOnly,false);
			AddScriptProperty("checked",_checked,false);
			AddScriptEvent("click",onClick);
		}
		protected virtual string GetBoxCssClass()
		{
			// Subclasses override this to put their own class ahead of "ChkBoxStyle".
			return "";
		}
		protected override void BeginRender(HtmlTextWriter writer)
		{
			string tmp = GetBoxCssClass() + " ChkBoxStyle";
			writer.WriteBeginDiv();
			writer.WriteClassAttribute (HtmlUtils.JoinCssClass(tmp,CssClass));
			writer.WriteStyleAttribute(Style.Value);
			// The clearing must happen after the div has written these values and before
			// base.BeginRender, or the inner input would get the same class and style.
			CssClass = string.Empty;
			if(!Style.Visible)
			{
				writer.WriteStyleAttribute("display:none");
			}			
			Style.Clear ();
			base.BeginRender(writer);
		}
		protected override void Render(HtmlTextWriter writer)
		{	
			base.Render(writer);		
			writer.WriteTypeAttribute (GetInputTypeName ());
            writer.WriteCheckedAttribute(_checked);
            // The value is always "true"; the box's state travels only in the checked attribute.
            writer.WriteValueAttribute("true");
		}
		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			writer.WriteEndInlineTag (false);
			if (!string.IsNullOrEmpty(Text))
				writer.WriteLabel (Text, ClientID, AccessKey, Visible, textColor);
			// This closes the div opened in BeginRender.
			writer.WriteEndTag();
		}

        /// <summary>
        /// 文本颜色
        /// </summary>
        public string TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// check属性
        /// </summary>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// onclick属性
        /// </summary>
		public string OnClick
		{
			get { return onClick; }
			set { onClick = value; }
		}
	}
}
