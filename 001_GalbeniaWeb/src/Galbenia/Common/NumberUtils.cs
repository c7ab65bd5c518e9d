/*
 * Reports whether a boxed double or float is NaN or infinite; any other value, including null, an
 * int or a decimal, gives false.
 */
namespace Galbenia.Common
{
    public static partial class NumberUtils
    {
        public static bool IsInfinityOrNaN(object value)
        {
            if (value is double)
            {
                double d = (double)value;
                return double.IsNaN(d) || double.IsInfinity(d);
            }
            if (value is float)
            {
                float f = (float)value;
                return float.IsNaN(f) || float.IsInfinity(f);
            }
            return false;
        }
    }
}
