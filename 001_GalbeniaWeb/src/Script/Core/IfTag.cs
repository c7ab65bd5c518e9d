/*
 * Evaluates Test against the script context and runs the body only when it is true. A missing Test
 * throws MissingAttributeException instead of counting as false.
 */
namespace Galbenia.Web.Script.Core
{
    /// <summary>&lt;If Test="${...}"&gt;: writes its body when Test is true.</summary>
    public class IfTag : Tag
    {
        private IExpression test;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (test == null)
            {
                throw new MissingAttributeException("Test");
            }
            if (test.EvaluateAsBool(context))
            {
                InvokeBody(writer);
            }
        }

        public IExpression Test
        {
            get { return test; }
            set { test = value; }
        }
    }
}
