/*
 * Turns a bound given as text into a comparable value of the bound's type, using the
 * TypeDescriptor converter for that type with invariant culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Galbenia.Validation.Configuration
{
    /// <summary>
    /// 把以字符串给出的范围边界转为边界类型的值
    /// </summary>
    public static class RangeAttribute
    {
        public static IComparable ConvertBound(Type boundType, string bound, string boundParameter)
        {
            if (boundType == null)
            {
                throw new ArgumentNullException("boundType");
            }
            // The type is checked before any parsing, so an unusable type fails even when the
            // bound is null.
            if (!typeof(IComparable).IsAssignableFrom(boundType))
            {
                throw new ArgumentException(string.Format("类型 {0} 不能作为边界类型", boundType.FullName), "boundType");
            }
            if (bound == null)
            {
                // A null bound returns null without conversion, which ValidateRangeValidator
                // accepts only when that bound is Ignore.
                return null;
            }
            try
            {
                return (IComparable)TypeDescriptor.GetConverter(boundType).ConvertFromString(null, CultureInfo.InvariantCulture, bound);
            }
            catch (Exception ex)
            {
                // A failure, such as "abc" for Int32, is rethrown as ArgumentException naming the
                // caller's parameter, with the original as inner exception.
                throw new ArgumentException(string.Format("边界值“{0}”不能转为 {1}", bound, boundType.Name), boundParameter, ex);
            }
        }
    }
}
