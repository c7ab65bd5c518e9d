/*
 * Chooses between bare text and a span: the span is written only when CssClass or Style has a
 * value. Subclasses change the value itself by overriding GetValue.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// Text, HTML-encoded: the Value attribute, else the DataField's value.
    /// </summary>
    public class Text : ContentTag
    {
        public object Value { get; set; }

        protected virtual object GetValue()
        {
            // Value wins even when DataField is also set; with neither, Convert.ToString(null)
            // gives an empty string and nothing visible is written.
            return Value ?? (DataField != null ? GetRowDataValue() : null);
        }

        protected override void DoRender(HtmlTextWriter writer)
        {
            string text = HttpUtility.HtmlEncode(Convert.ToString(GetValue()));
            if (string.IsNullOrEmpty(CssClass) && Style.Value == null)
            {
                writer.WriteText(text);
                return;
            }
            writer.WriteBeginSpan();
            writer.WriteClassAttribute(CssClass);
            writer.WriteStyleAttribute(Style.Value);
            writer.WriteText(text);
            writer.WriteEndTag();
        }
    }
}
