namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度不超过上限；null 的长度按 0 计
    /// </summary>
    public class MaxLengthValidator : Validator
    {
        private readonly RangeChecker rangeChecker;

        public MaxLengthValidator(int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : base(null, negated)
        {
            rangeChecker = new RangeChecker(null, RangeBoundaryType.Ignore, upperBound, upperBoundType);
        }

        protected override bool IsValid(object target)
        {
            string s = target == null ? string.Empty : target.ToString();
            return rangeChecker.IsInRange(s.Length);
        }

        protected override string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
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
