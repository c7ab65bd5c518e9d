/*
 * Rounds numeric cell values and builds the matching sheet number format. TryGetNumber, shared
 * with NumberUpperCaseFormatter, turns strings, boxed numbers and other convertible values into
 * decimal. Values it refuses are returned unformatted.
 */
using System;
using System.Globalization;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Rounds to decimalDigits (else decimalScale; both negative: no rounding) and gives the
    /// matching number format, with thousands separators and percent as asked.
    /// </summary>
    public class NumberFormatter : IDataFormatter
    {
        private readonly int digits;
        private readonly bool thousandSeparator;
        private readonly bool isPercent;

        public NumberFormatter(int decimalDigits, int decimalScale, bool displayThousandSeparator, bool isPercent)
        {
            // decimalDigits wins when it is non-negative: (-1, 2) gives 2 digits, and (-1, -1)
            // turns rounding off.
            digits = decimalDigits >= 0 ? decimalDigits : decimalScale;
            thousandSeparator = displayThousandSeparator;
            this.isPercent = isPercent;
        }

        public object Format(object value)
        {
            decimal number;
            if (!TryGetNumber(value, out number))
            {
                return value;
            }
            if (digits >= 0)
            {
                // Percent values round two places further because the % format shows them times
                // 100; with digits 1, 0.12345 becomes 0.123 and shows as 12.3%.
                number = Math.Round(number, isPercent ? digits + 2 : digits, MidpointRounding.AwayFromZero);
            }
            return number;
        }

        public string GetCustomFormat(object value)
        {
            string format = thousandSeparator ? "#,##0" : "0";
            if (digits > 0)
            {
                format += "." + new string('0', digits);
            }
            return isPercent ? format + "%" : format;
        }

        internal static bool TryGetNumber(object value, out decimal number)
        {
            number = 0;
            // bool is refused so that true is not turned into 1.
            if (value == null || value is DBNull || value is bool)
            {
                return false;
            }
            if (value is string)
            {
                // Any number style is accepted, so "1,234.5" parses to 1234.5.
                return decimal.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
            }
            try
            {
                number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException)
            {
                return false;
            }
        }
    }
}
