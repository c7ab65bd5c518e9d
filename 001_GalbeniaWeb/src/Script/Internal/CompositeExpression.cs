using System.Text;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// Text with expressions in it ("a${x}b"): the parts' values joined as a string, null as empty.
    /// </summary>
    internal class CompositeExpression : Expression
    {
        private readonly IExpression[] parts;
        private readonly string text;

        public CompositeExpression(IExpression[] parts, string text)
        {
            this.parts = parts;
            this.text = text;
        }

        public override string ExpressionText
        {
            get { return text; }
        }

        public override object Evaluate(ScriptContext context)
        {
            StringBuilder value = new StringBuilder();
            foreach (IExpression part in parts)
            {
                value.Append(part.EvaluateAsString(context));
            }
            return value.ToString();
        }
    }
}
