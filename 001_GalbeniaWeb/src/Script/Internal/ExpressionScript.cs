using System;

namespace Galbenia.Web.Script.Internal {
	internal class ExpressionScript : IScript {

		private IExpression expression;

		public ExpressionScript(IExpression expression) {
			this.expression = expression;
		}

		public override String ToString() {
			return base.ToString() + "[expression=" + expression + "]";
		}

		/// <summary>
		/// Expressions need no compile step, so the same instance is returned.
		/// </summary>
		public IScript Compile() {
			return this;
		}

		/// <summary>
		/// A nested expression result is evaluated in turn; a null result writes nothing; any other value is written through ToString as text.
		/// </summary>
		public void Run(ScriptContext context, HtmlTextWriter writer) {
			object value = expression.EvaluateRecurse(context);
			if (value != null) {
				writer.WriteText(value.ToString());
			}
		}
	}
}
