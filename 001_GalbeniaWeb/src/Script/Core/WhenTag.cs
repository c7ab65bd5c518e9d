/*
 * Runs its body when its Choose has no match yet and Test is true, then marks the Choose matched.
 * A When outside a Choose throws before Test is even checked.
 */
namespace Galbenia.Web.Script.Core
{
    public class WhenTag : Tag
    {
        private IExpression test;

        public override void DoTag(HtmlTextWriter writer)
        {
            ChooseTag choose = ChooseTag.Find(this, "When");
            if (test == null)
            {
                throw new MissingAttributeException("Test");
            }
            // The && stops early, so once a sibling has matched, later Tests are never evaluated.
            if (!choose.Matched && test.EvaluateAsBool(context))
            {
                choose.Matched = true;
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
