using System;
using System.Collections.Generic;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 值验证特性：在服务器端创建 <see cref="Validator"/>，在客户端输出同名的验证脚本。
    /// </summary>
    public abstract class ValueValidatorAttribute : Attribute
    {
        private Dictionary<string, object> scriptProperties;

        /// <summary>
        /// 验证结果是否取反
        /// </summary>
        public bool Negated { get; set; }

        protected abstract Validator DoCreateValidator(Type targetType);

        /// <summary>
        /// Null when the attribute only validates on the client.
        /// </summary>
        internal Validator CreateValidator(Type targetType)
        {
            return DoCreateValidator(targetType);
        }

        /// <summary>
        /// The client validator type; null means the attribute has no client script.
        /// </summary>
        protected virtual string GetScriptTypeName()
        {
            return null;
        }

        protected virtual void InitScript()
        {
        }

        protected void AddScriptProperty(string name, object value)
        {
            scriptProperties[name] = value;
        }

        /// <summary>
        /// The property is sent only when it differs from its default.
        /// </summary>
        protected void AddScriptProperty<T>(string name, T value, T defaultValue)
        {
            if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
            {
                AddScriptProperty(name, value);
            }
        }

        internal ValidatorScript CreateScript()
        {
            string typeName = GetScriptTypeName();
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            lock (this)
            {
                scriptProperties = new Dictionary<string, object>();
                InitScript();
                if (Negated)
                {
                    scriptProperties["negated"] = true;
                }
                var script = new ValidatorScript(typeName, scriptProperties);
                scriptProperties = null;
                return script;
            }
        }
    }
}
