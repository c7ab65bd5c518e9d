/*
 * Checks a range validator's bounds before use: any bound not marked Ignore must be present, and
 * when both bounds are used, the lower may not exceed the upper.
 */
using System;
using Galbenia.Web.Validation;

namespace Galbenia.Validation.Configuration
{
    /// <summary>
    /// 检查范围验证器的参数：参数依次为上限、上限类型、下限、下限类型。
    /// </summary>
    public static class ValidatorArgumentsValidatorHelper
    {
        public static void ValidateRangeValidator(IComparable upperBound, RangeBoundaryType upperBoundType, IComparable lowerBound, RangeBoundaryType lowerBoundType)
        {
            if (upperBoundType != RangeBoundaryType.Ignore && upperBound == null)
            {
                throw new ArgumentNullException("upperBound");
            }
            if (lowerBoundType != RangeBoundaryType.Ignore && lowerBound == null)
            {
                throw new ArgumentNullException("lowerBound");
            }
            // Equal bounds pass, since 5 compared to 5 gives 0, but a lower bound of 6 against an
            // upper bound of 5 throws.
            if (upperBoundType != RangeBoundaryType.Ignore && lowerBoundType != RangeBoundaryType.Ignore
                && lowerBound.CompareTo(upperBound) > 0)
            {
                throw new ArgumentException("下限不能大于上限", "lowerBound");
            }
        }
    }
}
