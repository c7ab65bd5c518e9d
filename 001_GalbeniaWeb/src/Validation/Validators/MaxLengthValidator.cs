/*
 * Checks that a value's string length stays within an upper bound only. It passes the length to
 * RangeValidator with the lower bound ignored, and fills its messages with that bound.
 */
namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度不超过上限；null 的长度按 0 计
    /// </summary>
    public class MaxLengthValidator : RangeValidator
    {
        public MaxLengthValidator(int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : base(upperBound, upperBoundType, null, RangeBoundaryType.Ignore, null, negated)
        {
        }

        protected override bool IsValid(object target)
        {
            // null counts as length 0.
            return base.IsValid((target == null ? string.Empty : target.ToString()).Length);
        }

        protected override string GetMessage(object target, string key)
        {
            // The arguments differ from the base: {1} is the upper bound and {2} the value, so the
            // templates below use {1} for the limit.
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
                // An exclusive bound of 10 reads "must be less than 10"; any other bound reads
                // "cannot exceed 10".
                return rangeChecker.UpperBoundType == RangeBoundaryType.Exclusive
                    ? "“{0}”的长度必须小于{1}" : "“{0}”的长度不能超过{1}";
            }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”的长度必须超过{1}"; }
        }
    }
}
