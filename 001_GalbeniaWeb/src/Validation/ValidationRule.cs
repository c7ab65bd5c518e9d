/*
 * Holds one target's validator attributes in a list that is created with the rule and handed out
 * directly by Validators, so callers add to it in place.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 页面上一个目标（控件）的验证规则：一组验证特性。
    /// </summary>
    public class ValidationRule
    {
        private readonly List<ValueValidatorAttribute> validators = new List<ValueValidatorAttribute>();

        public IList<ValueValidatorAttribute> Validators
        {
            get { return validators; }
        }
    }
}
