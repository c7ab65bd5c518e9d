using System;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 验证器基类。Negated 为 true 时结果取反。
    /// </summary>
    public abstract class Validator
    {
        private string messageTemplate;
        private bool negated;

        protected Validator(string messageTemplate, bool negated)
        {
            this.messageTemplate = messageTemplate;
            this.negated = negated;
        }

        /// <summary>
        /// Name of the member this validator checks; set by ValidationManager, null for a
        /// parameter itself.
        /// </summary>
        internal string Tag { get; set; }

        public string MessageTemplate
        {
            get
            {
                if (!string.IsNullOrEmpty(messageTemplate))
                {
                    return messageTemplate;
                }
                return negated ? DefaultNegatedMessageTemplate : DefaultNonNegatedMessageTemplate;
            }
            set { messageTemplate = value; }
        }

        protected abstract string DefaultNonNegatedMessageTemplate { get; }

        protected abstract string DefaultNegatedMessageTemplate { get; }

        /// <summary>
        /// Whether the value meets the rule, before negation.
        /// </summary>
        protected abstract bool IsValid(object target);

        public void Validate(object target, string key, ValidationResults validationResults)
        {
            if (IsValid(target) == negated)
            {
                validationResults.AddResult(key, GetMessage(target, key));
            }
        }

        protected virtual string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), target);
        }

        /// <summary>
        /// The name shown in messages: the key, joined with the member name when there is one.
        /// </summary>
        protected string GetTag(string key)
        {
            if (string.IsNullOrEmpty(Tag))
            {
                return key;
            }
            return string.IsNullOrEmpty(key) ? Tag : key + "." + Tag;
        }
    }
}
