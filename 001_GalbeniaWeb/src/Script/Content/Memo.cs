/*
 * Writes Value, or else the DataField's value, encoded in a div with CssClass and Style.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// Multi-line text: line breaks become &lt;br/&gt;.
    /// </summary>
    public class Memo : ContentTag
    {
        public object Value { get; set; }

        protected override void DoRender(HtmlTextWriter writer)
        {
            object value = Value ?? (DataField != null ? GetRowDataValue() : null);
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(CssClass);
            writer.WriteStyleAttribute(Style.Value);
            // Encoding runs before the br tags are inserted, so they stay markup; CRLF is folded
            // to LF first, so a CRLF between a and b gives one break, not two.
            writer.WriteText(HttpUtility.HtmlEncode(Convert.ToString(value)).Replace("\r\n", "\n").Replace("\n", "<br/>"));
            writer.WriteEndTag();
        }
    }
}
