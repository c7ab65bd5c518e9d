/*
 * Renders each grid cell as a checkbox input whose checked state comes from the row's data field,
 * and whose disabled state comes either from ReadOnly or, row by row, from a boolean field named
 * by ReadOnlyField.
 */
using System;

namespace Galbenia.Web.Script.Content
{
    public class CheckBoxColumn : CustomColumn
    {
        #region Variables

        private bool readOnly;
        private string readOnlyField;

        #endregion

        #region Method

        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginInput();
            writer.WriteTypeAttribute("checkbox");
            writer.WriteClassAttribute("CheckBox");
            if (!string.IsNullOrEmpty(readOnlyField))
            {
                // The row value must be a boxed bool or the cast throws; it overwrites the
                // readOnly field, so ReadOnly afterwards reports the last rendered row.
                readOnly = (bool)GetRowDataValue(readOnlyField);
            }
            if (readOnly)
            {
                writer.WriteEnabledAttribute(false);
            }
            object val = GetRowDataValue();
            // A null value leaves the checked attribute out; otherwise Convert.ToBoolean accepts
            // values such as true, 1 or "True".
            if (val != null)
            {
                writer.WriteCheckedAttribute(Convert.ToBoolean(val));
            }
            writer.WriteEndTag();
        }

        protected override string GetDefaultTextAlign()
        {
            return "center";
        }

        #endregion

        #region Property

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        public string ReadOnlyField
        {
            get { return readOnlyField; }
            set { readOnlyField = value; }
        }

        #endregion
    }
}
