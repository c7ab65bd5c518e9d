using System;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A radio button per row, its value the row's DataField.
    /// </summary>
    public class RadioButtonColumn : CustomColumn
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginInput();
            writer.WriteTypeAttribute("radio");
            writer.WriteAttribute("name", gridView.GetHashCode().ToString());
            writer.WriteValueAttribute(Convert.ToString(GetRowDataValue()));
            writer.WriteEndInlineTag();
        }
    }
}
