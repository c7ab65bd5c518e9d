using System.Collections;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A value in a script: an attribute value or an expression in text, evaluated against the
    /// page's context each time it runs.
    /// </summary>
    public partial interface IExpression
    {
        object Evaluate(ScriptContext context);

        object EvaluateRecurse(ScriptContext context);

        bool EvaluateAsBool(ScriptContext context);

        string EvaluateAsString(ScriptContext context);

        IEnumerator EvaluateAsEnumerator(ScriptContext context);

        string ExpressionText { get; }
    }
}
