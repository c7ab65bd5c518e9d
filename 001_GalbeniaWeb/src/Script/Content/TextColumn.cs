/*
 * Renders a column cell: the value from GetRowDataValue, turned to text in the current culture and
 * HTML-encoded by the virtual GetText, so null gives empty text.
 */
using System;
using System.Globalization;
using System.Web;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The row's DataField value, HTML-encoded.
    /// </summary>
    public class TextColumn : CustomColumn
    {
        protected virtual string GetText(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value, CultureInfo.CurrentCulture));
        }

        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteText(GetText(GetRowDataValue()));
        }
    }
}
