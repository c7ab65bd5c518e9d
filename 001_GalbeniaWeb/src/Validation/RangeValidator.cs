/*
 * Checks that a value lies in a range by wrapping a RangeChecker. The constructor takes the upper
 * bound first and reorders the arguments into RangeChecker's lower-first order.
 */
using System;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 范围验证：参数依次为上限、上限类型、下限、下限类型。null 值不在范围内。
    /// </summary>
    public class RangeValidator : Validator
    {
        protected RangeChecker rangeChecker;

        public RangeValidator(IComparable upperBound, RangeBoundaryType upperBoundType,
            IComparable lowerBound, RangeBoundaryType lowerBoundType, string messageTemplate, bool negated)
            : base(messageTemplate, negated)
        {
            rangeChecker = new RangeChecker(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        protected override bool IsValid(object target)
        {
            IComparable value = target as IComparable;
            // Null fails, and so does any value that isn't IComparable.
            return value != null && rangeChecker.IsInRange(value);
        }

        protected override string GetMessage(object target, string key)
        {
            // Template slots: {0} is the tag, {1} the lower bound, {2} the upper bound and {3} the
            // value.
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.LowerBound, rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”必须在“{1}”和“{2}”之间"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”不能在“{1}”和“{2}”之间"; }
        }
    }
}
