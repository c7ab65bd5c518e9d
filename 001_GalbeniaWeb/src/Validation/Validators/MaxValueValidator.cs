using System;
using Galbenia.Validation;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// Range check with only an upper bound; the lower bound is null and ignored.
    /// </summary>
    public class MaxValueValidator : RangeValidator
    {
        /// <summary>
        /// 初始化具有上限值的 <see cref="MaxValueValidator"/> 的新实例。
        /// </summary>
        /// <param name="upperBound">值的上限。</param>
        public MaxValueValidator(IComparable upperBound)
            : this(upperBound, RangeBoundaryType.Inclusive) { }

        /// <summary>
        /// 初始化具有上限值和上限值类型的 <see cref="MaxValueValidator"/> 的新实例。
        /// </summary>
        /// <param name="upperBound">值的上限。</param>
        /// <param name="upperBoundType">指定上限值是包括还是排除。</param>
        public MaxValueValidator( IComparable upperBound, RangeBoundaryType upperBoundType )
            : this( upperBound, upperBoundType, false ) { }

        /// <summary>
        /// 使用上限值、上限边界类型和指定该 <see cref="Validator"/> 将测试值 Not 还是不 Not 上限值的布尔值初始化 <see cref="MaxValueValidator"/> 的新实例。
        /// </summary>
        /// <param name="upperBound">值的上限。</param>
        /// <param name="upperBoundType">指定上限值是包括还是排除。</param>
        /// <param name="negated">测试值是否符合要求。</param>
        public MaxValueValidator( IComparable upperBound, RangeBoundaryType upperBoundType,
                                       bool negated )
            : this( upperBound, upperBoundType, null, negated ) { }

        /// <summary>
        /// 使用上限值、上限边界类型、默认消息模板以及验证器的 Not 特性值初始 <see cref="MaxValueValidator"/> 类的新实例。
        /// </summary>
        /// <param name="upperBound">值的上限。</param>
        /// <param name="upperBoundType">指定上限值是包括还是排除。</param>
        /// <param name="messageTemplate">当 <see cref="M:Galbenia.Validation.Validators.Validator.DoValidate(System.Object,Galbenia.Validation.Validators.ValidatorResults)"/> 对象无效时记录的消息模板。</param>
        /// <param name="negated">若为 true，则反向执行结果。</param>
        public MaxValueValidator( IComparable upperBound, RangeBoundaryType upperBoundType,
            string messageTemplate, bool negated )
            : base( upperBound, upperBoundType, null,
            RangeBoundaryType.Ignore, messageTemplate, negated ) { }

        // 获取验证消息
        protected override string GetMessage( object target, string key )
        {
            // 只是验证最大值
            return String.Format( MessageTemplate, GetTag( key ), rangeChecker.UpperBound,
                rangeChecker.UpperBoundType, target );
        }

        /// <summary>
        /// Inclusive bounds add "or equal" wording; exclusive bounds add nothing.
        /// </summary>
        private string GetUpperBoundTypeString()
        {
            return rangeChecker.UpperBoundType == RangeBoundaryType.Inclusive
                ? "等于" : "";
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”必须小于" + GetUpperBoundTypeString() + "“{1}”"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”不能小于" + GetUpperBoundTypeString() + "“{1}”"; }
        }
    }
}
