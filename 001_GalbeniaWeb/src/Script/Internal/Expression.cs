/*
 * Base for script expressions: subclasses supply Evaluate and ExpressionText, and the helpers here
 * unwrap nested expressions and coerce the result to a string, bool or enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Collections;
using Galbenia.Common;

namespace Galbenia.Web.Script.Internal
{
	internal abstract class Expression : IExpression
	{
	    public abstract object Evaluate(ScriptContext context);

        public abstract string ExpressionText { get; }

	    public virtual string EvaluateAsString(ScriptContext context)
	    {
	        object value = EvaluateRecurse(context);
	        return value != null ? value.ToString() : null;
	    }

        /// <summary>
        /// If evaluation yields another expression, that one is evaluated in turn, so a chain of
        /// expressions collapses to its first non-expression value.
        /// </summary>
        public object EvaluateRecurse(ScriptContext context)
        {
            object value = Evaluate(context);
            return value is IExpression ? ((IExpression) value).EvaluateRecurse(context) : value;
        }


		public bool EvaluateAsBool(ScriptContext context)
		{
			object value = EvaluateRecurse(context);
			// Only bools and a few strings count as true: "1", or "true", "yes" and "on" in any
			// letter case. A number 1 or any other object yields false.
			if(value is bool)
			{
				return (bool) value;
			}

			if(value is string)
			{
				string str = (string) value;
				return str.Equals("true", StringComparison.OrdinalIgnoreCase)
					|| str.Equals("1", StringComparison.OrdinalIgnoreCase)
					|| str.Equals("yes", StringComparison.OrdinalIgnoreCase)
					|| str.Equals("on", StringComparison.OrdinalIgnoreCase);
			}

			// 将 null 当作 false
			return false;
		}

        public virtual IEnumerator EvaluateAsEnumerator(ScriptContext context)
        {
            object value = EvaluateRecurse(context);
            if (value == null)
            {
                return new EmptyEnumerator();
            }
            
            // Strings are tested before IEnumerable because a string is itself enumerable by
            // character; "a, b ,c" gives a, b and c.
            if (value is string)
            {
                string[] items = ((string)value).Split(',');
                items = StringUtils.TrimAll(items);
                return items.GetEnumerator();                   
            }

            if (value is IEnumerable)
                return ((IEnumerable)value).GetEnumerator();
            if (value is IEnumerator)
                return (IEnumerator)value;

            // 如果该值不是枚举器，则返回该值组成的
            // 单元素的本地枚举器
            return new SingletonEnumerator(value);
        }
    }


}
