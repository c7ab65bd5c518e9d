/*
 * Renders its body repeatedly while the Test expression is true against the current context,
 * checking it again before each pass. A BreakException thrown during any pass ends the loop
 * quietly, and a missing Test raises MissingAttributeException.
 */
using Galbenia.Web.Script.Expression;

namespace Galbenia.Web.Script.Core
{
	public class WhileTag : Tag
	{
		private IExpression test;

		public override void DoTag(HtmlTextWriter writer)
		{
			if (this.test != null)
			{
                try
                {
				    while (this.test.EvaluateAsBool(this.context))
                        InvokeBody(writer);
                }
                catch (BreakException) { }
			}
			else
			{
				throw new MissingAttributeException("Test");
			}
		}

		public IExpression Test
		{
			get {return test;}
			set {test = value;}
		}
	}
}
