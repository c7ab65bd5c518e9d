namespace Galbenia.Web.Script.Core
{
    /// <summary>&lt;Break/&gt; (or &lt;Break Test="${...}"/&gt;, when Test is true) ends the enclosing loop.</summary>
    public class BreakTag : Tag
    {
        private IExpression test;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (test == null || test.EvaluateAsBool(context))
            {
                throw new BreakException();
            }
        }

        public IExpression Test
        {
            get { return test; }
            set { test = value; }
        }
    }
}
