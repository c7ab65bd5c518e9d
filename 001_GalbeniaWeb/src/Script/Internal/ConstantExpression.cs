/*
 * Expression that always evaluates to the value given at construction, ignoring the context;
 * ExpressionText shows a null value as the text null.
 */
namespace Galbenia.Web.Script.Internal
{
	internal class ConstantExpression : Expression
	{
		private object value;

		public ConstantExpression(object value)
		{
			this.value = value;
		}

        public object Value
		{
			get
			{
				return value;
			}
		}

		
		public override string ToString()
		{
			return base.ToString() + "[value=" + value + "]";
		}

        public override string ExpressionText
        {
            get
            {
                return value != null ? value.ToString(): "null";
            }
        }

        public override object Evaluate(ScriptContext context)
        {
            return value;
        }

    }
}
