/*
 * Client-only validator attribute: it creates no server-side Validator and sends an
 * "EqualsToValidator" script with the name given to the constructor.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Validation.Validators
{
	/// <summary>
	/// 判断相等于自定义的字段名称。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Parameter, Inherited = false, AllowMultiple = true)]
	public sealed class EqualsToAttribute : ValueValidatorAttribute
	{
		private String name;

		/// <summary>
		/// 初始化 <see cref="EqualsToAttribute"/>。
		/// </summary>
		/// <param name="name">相等的字段名称。</param>
		public EqualsToAttribute(String name)
		{
            this.name = name;
		}

		protected override Validator DoCreateValidator(Type targetType)
		{
			return null;
		}

		protected override string GetScriptTypeName()
		{
			return "EqualsToValidator";
		}

		protected override void InitScript()
		{
			// The value is sent under the property name "name".
			AddScriptProperty("name", name);
		}
	}
}
