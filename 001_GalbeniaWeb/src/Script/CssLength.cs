/*
 * Parses CSS length strings into an integer and a unit, recognising only percent and defaulting to
 * pixels, then formats them back. Normalize chains Parse and ToString, so " 50 % " becomes "50%".
 */
using System;

using Galbenia.Common;

namespace Galbenia.Web.Script
{
    public static class CssLength
    {
        public const string Percent100 = "100%";


        public static int Parse(string str, out CssLengthUnit unit)
        {
            unit = CssLengthUnit.Pixel;

            if (String.IsNullOrEmpty(str))
            {
                return 0;
            }

            string s = str.Trim();
            string unknow = null;

            int i;
            // The scan stops at the first non-digit and splits the text there; a sign or decimal
            // point counts as unit text, so "-5px" leaves no digits and yields 0.
            for (i=0; i<s.Length; i++)
            {
                if (s[i] < '0' || s[i] > '9')
                {
                    unknow = s.Substring(i).Trim();
                    s = s.Substring(0, i).Trim();
                    break;
                }
            }

            int result = 0;
            // A failed parse leaves result at 0; "12.5%" keeps "12", and its unit text ".5%" is
            // not "%", so it comes out as 12 pixels.
            Int32.TryParse(s, out result);

            // The unit must be exactly "%"; "em" or "pt" fall back to pixels.
            if (unknow == "%")
                unit = CssLengthUnit.Percent;

            return result;
        }

        public static int Parse(string str)
        {
            CssLengthUnit unit;
            return Parse(str, out unit);
        }

        public static string Normalize(string str, out int length)
        {
            CssLengthUnit unit;

            length = Parse(str, out unit);

            return ToString(length, unit);
        }

        public static string ToString(int value, CssLengthUnit unit)
        {
            return value.ToString() + UnitToString(unit);
        }

        public static string UnitToString(CssLengthUnit unit)
        {
            switch (unit)
            {
                default:                    return "px";
                case CssLengthUnit.Percent: return "%";
            }
        }
    }
}
