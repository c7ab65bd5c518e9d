/*
 * Sets or removes script variables. SetTag first checks its attribute combination: either 'var'
 * alone, or 'target' together with 'property'. It then takes its value from the Value expression,
 * or from the tag body text when no expression is given. It stores that value as a variable in the
 * shared context, or on the target object. RemoveTag evaluates its Var expression to a name and
 * removes that variable from the same context.
 */
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Xml.XPath;
using System.Xml.Xsl;

using Galbenia.Common;
using Galbenia.Ui;



namespace Galbenia.Web.Script.Core
{
	public class SetTag : Tag
	{
		private string var;
		private IExpression value;
		private IExpression defaultValue;

		private object target;
		private string property;


        public string Var
        {
            get { return var; }
            set { var = value; }
        }

        public IExpression Value
        {
            get { return value; }
            set { this.value = value; }
        }
		
        public IExpression DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public object Target
        {
            get { return target; }
            set { target = value; }
        }

        public string Property
        {
            get { return property; }
            set { property = value; }
        }


        public override void DoTag(HtmlTextWriter writer)
        {
			// Validation runs before any evaluation, so a bad attribute combination throws without
			// evaluating expressions or reading the body.
			if (var != null)
			{
				if (target != null || property != null)
					throw new ScriptTagException("The 'target' and 'property' attributes cannot be used in combination with the 'var' attribute");
			}
			else
			{
				if (target == null)
					throw new ScriptTagException("Either a 'var' or a 'target' attribute must be defined for this tag");
				if (property == null)
					throw new ScriptTagException("The 'target' attribute requires the 'property' attribute");
			}

			object value = null;
			if (this.value != null)
			{
				value = this.value.Evaluate(context);

				// DefaultValue applies only together with Value; for example, Value evaluating to
				// "" makes DefaultValue evaluated instead. When Value is absent, the body text is
				// used and DefaultValue is ignored.
				if (defaultValue != null && IsEmpty(value))
					value = defaultValue.Evaluate(context);
			}
			else
			{
				value = GetBodyText(writer.Indent);
			}

			if (var != null)
			{
				// Set local variable
				context[var] = value;
			}
			else
			{
				// Set property value on target object or context
				SetPropertyValue(target, property, value);
			}
        }


		/// <summary>
		/// Only null and the zero-length string count as empty; " ", 0 and false are kept as they
		/// are.
		/// </summary>
		protected bool IsEmpty(object value)
		{
			if (value == null)
				return true;
			if (value is string)
				return ((string) value).Length == 0;
			return false;
		}



		protected void SetPropertyValue(object target, string property, object value)
		{
			// Dictionaries get the entry added or replaced rather than reflection; an existing
			// key is overwritten.
			if (target is IDictionary)
			{
				((IDictionary) target)[property] = value;
				return;
			}

			// Non-dictionary targets have the property set by name through ReflectionUtils.
			ReflectionUtils.SetPropValue(target, property, value);
		}
    }


	public class RemoveTag : Tag
	{
		private IExpression var;
		
		
        public IExpression Var
        {
            get {return var;}
            set {var = value;}
        }

        public override void DoTag(HtmlTextWriter writer)
        {
			if (var != null)
			{
				context.RemoveVariable(var.EvaluateAsString(context));
			}
			else
			{
				// A missing Var throws instead of silently doing nothing.
				throw new MissingAttributeException("Var");
			}
        }
    }
}
