/*
 * Validation attribute that creates a NotEmptyValidator carrying its Negated flag, ignoring the
 * target type, and names NotEmptyValidator as the matching client script type.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// Several may be applied to one target, and derived types do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method |
        AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
        AllowMultiple = true, Inherited = false)]
    public sealed class NotEmptyAttribute : ValueValidatorAttribute
    {
        #region ValidatorAttribute overrides
        protected override Validator DoCreateValidator(Type targetType)
        {
            return new NotEmptyValidator(Negated);
        }

        protected override string GetScriptTypeName()
        {
            return "NotEmptyValidator";
        }
        #endregion
    }
}
