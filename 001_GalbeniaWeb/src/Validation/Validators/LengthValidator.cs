namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度在范围内；null 的长度按 0 计
    /// </summary>
    public class LengthValidator : Validator
    {
        private readonly RangeChecker rangeChecker;

        public LengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : base(null, negated)
        {
            rangeChecker = new RangeChecker(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        protected override bool IsValid(object target)
        {
            string s = target == null ? string.Empty : target.ToString();
            return rangeChecker.IsInRange(s.Length);
        }

        protected override string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.LowerBound, rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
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
