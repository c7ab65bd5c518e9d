using System;
using System.Globalization;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// !a, a == b, a != b. Equality compares numbers by value, null only with null, and otherwise
    /// the values' text, so ${count == 3} holds for an int, a long or the string "3".
    /// </summary>
    internal class OperatorExpression : Expression
    {
        private readonly string op;
        private readonly IExpression left;
        private readonly IExpression right;

        public OperatorExpression(string op, IExpression left, IExpression right)
        {
            this.op = op;
            this.left = left;
            this.right = right;
        }

        public override string ExpressionText
        {
            get { return right == null ? op + left.ExpressionText : left.ExpressionText + " " + op + " " + right.ExpressionText; }
        }

        public override object Evaluate(ScriptContext context)
        {
            if (op == "!")
            {
                return !left.EvaluateAsBool(context);
            }
            bool equal = AreEqual(left.EvaluateRecurse(context), right.EvaluateRecurse(context));
            return op == "==" ? equal : !equal;
        }

        internal static bool AreEqual(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture) == Convert.ToDecimal(b, CultureInfo.InvariantCulture);
            }
            return a.Equals(b) || Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(object value)
        {
            TypeCode code = Type.GetTypeCode(value.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }
    }
}
