/*
 * Replaces a value with its display text from itemData, looked up by the value's invariant string
 * form, so 3 and "3" find the same entry. Misses, a null value and a null itemData return the
 * value unchanged, and no number format is given.
 */
using System;
using System.Globalization;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Shows a drop-down's text for its value (itemData: value → text).
    /// </summary>
    public class DropDownFormatter : IDataFormatter
    {
        private readonly IHashObject itemData;

        public DropDownFormatter(IHashObject itemData)
        {
            this.itemData = itemData;
        }

        public object Format(object value)
        {
            object text;
            if (value != null && itemData != null && itemData.TryGetValue(Convert.ToString(value, CultureInfo.InvariantCulture), out text))
            {
                return text;
            }
            return value;
        }

        public string GetCustomFormat(object value)
        {
            return null;
        }
    }
}
