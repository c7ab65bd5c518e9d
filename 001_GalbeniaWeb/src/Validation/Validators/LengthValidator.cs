/*
 * Checks that a value's string length falls in a range. It turns the value into the length of its
 * ToString text, hands that number to RangeValidator's check, and picks the default message by
 * which bound is ignored.
 */
namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度在范围内；null 的长度按 0 计
    /// </summary>
    public class LengthValidator : RangeValidator
    {
        public LengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : base(upperBound, upperBoundType, lowerBound, lowerBoundType, null, negated)
        {
        }

        protected override bool IsValid(object target)
        {
            // null and "" both give 0, and the number 123 gives 3.
            return base.IsValid((target == null ? string.Empty : target.ToString()).Length);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
                // With only the upper bound set, the text reads "at most {2}". With only the lower
                // bound set, it reads "at least {1}". With both set, it uses the between text.
                if (rangeChecker.LowerBoundType == RangeBoundaryType.Ignore)
                {
                    return "“{0}”的长度不能超过{2}";
                }
                return rangeChecker.UpperBoundType == RangeBoundaryType.Ignore
                    ? "“{0}”的长度不能少于{1}" : "“{0}”的长度必须在{1}到{2}之间";
            }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”的长度不能在{1}到{2}之间"; }
        }
    }
}
