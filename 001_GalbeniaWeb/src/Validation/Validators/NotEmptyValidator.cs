/*
 * Fails a value that is null, DBNull, a zero-length string or a collection with no items. Every
 * other value passes.
 */
using System;
using System.Collections;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值不能为空：null、空字符串、空集合都算空
    /// </summary>
    public class NotEmptyValidator : Validator
    {
        public NotEmptyValidator(bool negated)
            : base(null, negated)
        {
        }

        protected override bool IsValid(object target)
        {
            if (target == null || target is DBNull)
            {
                return false;
            }
            if (target is string)
            {
                return ((string)target).Length > 0;
            }
            if (target is ICollection)
            {
                return ((ICollection)target).Count > 0;
            }
            // Any other type is never empty, so 0 or false passes.
            return true;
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
