/*
 * Writes a hidden input named after DataField. The value uses the invariant culture, so 1.5 stays
 * "1.5" under any server culture, and an empty DataField throws MissingAttributeException.
 */
using System;
using System.Globalization;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The DataField's value in a hidden input.
    /// </summary>
    public class DataHidden : ContentTag
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginInput();
            writer.WriteTypeAttribute("hidden");
            writer.WriteAttribute("name", DataField);
            writer.WriteValueAttribute(Convert.ToString(GetRowDataValue(), CultureInfo.InvariantCulture));
            writer.WriteEndInlineTag();
        }
    }
}
