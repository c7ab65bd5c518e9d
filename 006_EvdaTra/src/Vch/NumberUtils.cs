/*
 * Rounds a decimal half away from zero to digit places; a negative digit rounds to tens, hundreds
 * and so on.
 */
using System;

namespace EvdaTra.Vch
{
    public static class NumberUtils
    {
        public static decimal Round(decimal number, int digit)
        {

            if (digit < 0)
            {
                decimal f = Math.Abs(number);
                decimal m = Convert.ToDecimal(Math.Pow(10, digit));
                f *= m;
                // Example: -1250 with digit -2 scales to 12.5, the tiny addend lifts it so it
                // rounds to 13, giving -1300.
                return (number < 0 ? -1 : 1) * Math.Round(f + 0.00000001m) / m;
            }
            return Math.Round(number, digit, MidpointRounding.AwayFromZero);
        }
    }
}
