/*
 * Validation attribute that may be applied repeatedly to classes, methods, properties, fields and
 * parameters; it names the client script validator type and creates a server-side
 * NotNullValidator.
 */
using System;
using Galbenia.Validation;

namespace Galbenia.Web.Validation.Validators
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Parameter,
        AllowMultiple = true, Inherited = false)]
    public sealed class NotNullAttribute : ValueValidatorAttribute
    {
        protected override string GetScriptTypeName()
        {
            return "NotNullValidator";
        }
        protected override Validator DoCreateValidator( Type targetType )
        {
            // Each call builds a new validator carrying this attribute's Negated setting.
            return new NotNullValidator( Negated );
        }
    }
}
