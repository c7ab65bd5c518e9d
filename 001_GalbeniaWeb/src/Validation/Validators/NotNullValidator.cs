/*
 * Fails only null and DBNull. Unlike NotEmptyValidator, an empty string or empty collection
 * passes, though the default messages are the same.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值不能为 null（DBNull 也算 null）
    /// </summary>
    public class NotNullValidator : Validator
    {
        public NotNullValidator(bool negated)
            : base(null, negated)
        {
        }

        protected override bool IsValid(object target)
        {
            // For example, "" gives true here.
            return target != null && !(target is DBNull);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”不能为空"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”必须为空"; }
        }
    }
}
