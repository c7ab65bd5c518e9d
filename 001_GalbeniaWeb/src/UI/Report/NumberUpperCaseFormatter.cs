/*
 * Spells numbers in Chinese capital numerals, either as money with 元, 角 and 分 units or as a plain
 * number with a 点 fraction. Format checks the value with NumberFormatter.TryGetNumber and moves
 * the sign into a leading 负. Both paths build the integer part with IntegerToUpper, which uses
 * Units for places within a four-digit group and Groups between groups.
 */
using System;
using System.Globalization;
using System.Text;

namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Writes a number in Chinese capital numerals.
    /// </summary>
    public class NumberUpperCaseFormatter : IDataFormatter
    {
        private const string Digits = "零壹贰叁肆伍陆柒捌玖";
        private static readonly string[] Units = { "", "拾", "佰", "仟" };
        private static readonly string[] Groups = { "", "万", "亿", "万亿", "亿亿" };
        private readonly int digits;
        private readonly NumberUpperCaseKind kind;

        public NumberUpperCaseFormatter(int decimalDigits, NumberUpperCaseKind kind)
        {
            digits = decimalDigits;
            this.kind = kind;
        }

        public object Format(object value)
        {
            decimal number;
            if (kind == NumberUpperCaseKind.None || !NumberFormatter.TryGetNumber(value, out number))
            {
                return value;
            }
            var sb = new StringBuilder();
            if (number < 0)
            {
                sb.Append('负');
                number = -number;
            }
            if (kind == NumberUpperCaseKind.Money)
            {
                number = Math.Round(number, 2, MidpointRounding.AwayFromZero);
                // The integer part must fit in a long; beyond that, the explicit conversion throws
                // OverflowException.
                long integer = (long)decimal.Truncate(number);
                int cents = (int)((number - integer) * 100);
                // For 100.05: integer 100, cents 5, jiao 0 and fen 5 give 壹佰元零伍分. For 0.5, only 伍角
                // is written.
                int jiao = cents / 10, fen = cents % 10;
                if (integer > 0)
                {
                    sb.Append(IntegerToUpper(integer)).Append('元');
                }
                if (cents == 0)
                {
                    // Whole amounts end in 整: 100 gives 壹佰元整, and 0 gives 零元整.
                    sb.Append(integer > 0 ? "整" : "零元整");
                    return sb.ToString();
                }
                if (jiao > 0)
                {
                    sb.Append(Digits[jiao]).Append('角');
                }
                else if (integer > 0)
                {
                    // 零 fills in for a zero 角 only when 元 come before it.
                    sb.Append('零');
                }
                if (fen > 0)
                {
                    sb.Append(Digits[fen]).Append('分');
                }
                return sb.ToString();
            }
            // Negative digits means no rounding; the decimal keeps its own scale.
            if (digits >= 0)
            {
                number = Math.Round(number, digits, MidpointRounding.AwayFromZero);
            }
            long whole = (long)decimal.Truncate(number);
            sb.Append(IntegerToUpper(whole));
            // With the sign removed, the text starts with "0."; 123.40 leaves "0.4" and gives 点肆,
            // while 123.00 leaves "0.", whose length of 2 writes no 点.
            string fraction = (number - whole).ToString(CultureInfo.InvariantCulture).TrimEnd('0');
            if (fraction.Length > 2)
            {
                sb.Append('点');
                foreach (char c in fraction.Substring(2))
                {
                    sb.Append(Digits[c - '0']);
                }
            }
            return sb.ToString();
        }

        /// <summary>E.g. 10005 → 壹万零伍, 100010000 → 壹亿零壹万.</summary>
        private static string IntegerToUpper(long n)
        {
            if (n == 0)
            {
                return "零";
            }
            string s = n.ToString(CultureInfo.InvariantCulture);
            var sb = new StringBuilder();
            bool zero = false, groupUsed = false;
            for (int i = 0; i < s.Length; i++)
            {
                int d = s[i] - '0';
                int pos = s.Length - 1 - i;
                if (d == 0)
                {
                    zero = true;
                }
                else
                {
                    // A run of zeros yields a single 零, and only before the next non-zero digit,
                    // so trailing zeros add nothing.
                    if (zero && sb.Length > 0)
                    {
                        sb.Append('零');
                    }
                    zero = false;
                    sb.Append(Digits[d]).Append(Units[pos % 4]);
                    groupUsed = true;
                }
                // At each group boundary (pos 4, 8, …) the group word is added only if that group
                // had a non-zero digit: 100000000 gives 壹亿, not 壹亿万.
                if (pos % 4 == 0 && pos > 0)
                {
                    if (groupUsed)
                    {
                        sb.Append(Groups[pos / 4]);
                    }
                    groupUsed = false;
                }
            }
            return sb.ToString();
        }

        public string GetCustomFormat(object value)
        {
            return null;
        }
    }
}
