/*
 * Parses comma-separated key=value pairs into a lookup, then swaps each cell value whose invariant
 * text matches a key for its text. Every value is compared as text, so 1 and "1" match the same
 * key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Shows a text in place of a value: "0=未审核,1=已审核". A value not listed is shown as it is.
    /// </summary>
    public class ReplaceTextFormatter : IDataFormatter
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public ReplaceTextFormatter(string replaceText)
        {
            foreach (string item in replaceText.Split(','))
            {
                int eq = item.IndexOf('=');
                // Items with no '=' or an empty key are skipped. Only the key is trimmed, the text
                // may itself contain '=', and a repeated key keeps its last text.
                if (eq > 0)
                {
                    texts[item.Substring(0, eq).Trim()] = item.Substring(eq + 1);
                }
            }
        }

        public object Format(object value)
        {
            string text;
            if (value != null && texts.TryGetValue(Convert.ToString(value, CultureInfo.InvariantCulture), out text))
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
