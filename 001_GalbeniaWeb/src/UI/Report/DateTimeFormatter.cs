/*
 * Turns cell values into dates: strings that parse under the invariant culture become DateTime,
 * and dateOnly drops the time part. The number format depends only on dateOnly.
 */
using System;
using System.Globalization;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Dates (text is parsed) shown as yyyy-mm-dd, or with the time.
    /// </summary>
    public class DateTimeFormatter : IDataFormatter
    {
        private readonly bool dateOnly;

        public DateTimeFormatter(bool dateOnly)
        {
            this.dateOnly = dateOnly;
        }

        public object Format(object value)
        {
            DateTime date;
            // Strings that don't parse, and values that are neither strings nor dates, pass
            // through unchanged.
            if (value is string && DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                value = date;
            }
            if (value is DateTime && dateOnly)
            {
                return ((DateTime)value).Date;
            }
            return value;
        }

        public string GetCustomFormat(object value)
        {
            return dateOnly ? "yyyy-mm-dd" : "yyyy-mm-dd hh:mm:ss";
        }
    }
}
