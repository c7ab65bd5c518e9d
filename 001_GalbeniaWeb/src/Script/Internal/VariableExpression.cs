/*
 * Evaluates a dotted and indexed path. Evaluate takes the named variable from the context and
 * hands each step to GetMember, which chooses how to read it by the target's type, and
 * ExpressionText renders the path back as text. A null reached before the last step ends the walk
 * with null.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// ${name.Property[key]...}: a page variable, then each step reads a dictionary entry, a data
    /// row column, a list item or a property (case ignored). A missing variable or a null on the
    /// way gives null.
    /// </summary>
    internal class VariableExpression : Expression
    {
        private readonly string name;
        /// <summary>
        /// String steps are member names and other steps are keys or indexes: after "order", the
        /// steps {"Lines", 0, "Price"} render as order.Lines[0].Price.
        /// </summary>
        private readonly object[] steps;

        public VariableExpression(string name, object[] steps)
        {
            this.name = name;
            this.steps = steps;
        }

        public override string ExpressionText
        {
            get
            {
                StringBuilder text = new StringBuilder(name);
                foreach (object step in steps)
                {
                    if (step is string) text.Append('.').Append(step);
                    else text.Append('[').Append(step).Append(']');
                }
                return text.ToString();
            }
        }

        public override object Evaluate(ScriptContext context)
        {
            // A null context gives null; with no steps, the variable's value is returned as it is.
            object value = context != null ? context[name] : null;
            foreach (object step in steps)
            {
                if (value == null)
                {
                    return null;
                }
                value = GetMember(value, step);
            }
            return value;
        }

        internal static object GetMember(object target, object key)
        {
            if (target is IExpression)
            {
                // An expression held as a value is evaluated first, with no context.
                target = ((IExpression)target).EvaluateRecurse(null);
            }
            string name = key as string;
            // The non-generic dictionary is tried first and takes any key; a missing key gives
            // null rather than an error.
            if (target is IDictionary)
            {
                IDictionary dictionary = (IDictionary)target;
                return dictionary.Contains(key) ? dictionary[key] : null;
            }
            if (target is System.Collections.Generic.IDictionary<string, object> && name != null)
            {
                object value;
                return ((System.Collections.Generic.IDictionary<string, object>)target).TryGetValue(name, out value) ? value : null;
            }
            if (target is DataRow)
            {
                DataRow row = (DataRow)target;
                // A string names a column, and any other key is converted to a column index;
                // DBNull becomes null.
                object value = name != null ? row[name] : row[Convert.ToInt32(key)];
                return value is DBNull ? null : value;
            }
            if (target is DataRowView && name != null)
            {
                object value = ((DataRowView)target)[name];
                return value is DBNull ? null : value;
            }
            // A string on a list is not an index: it goes on to the member lookup, so
            // ${items.Count} reads the property.
            if (target is IList && !(key is string))
            {
                return ((IList)target)[Convert.ToInt32(key)];
            }
            // Indexers are skipped, and a field is tried only when no such property exists; when
            // neither is found, a ScriptException is thrown.
            PropertyInfo property = target.GetType().GetProperty(Convert.ToString(key),
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(target, null);
            }
            FieldInfo field = target.GetType().GetField(Convert.ToString(key),
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field != null)
            {
                return field.GetValue(target);
            }
            throw new ScriptException(target.GetType().Name + " 没有成员“" + key + "”");
        }
    }
}
