using System.Collections;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;ForEach Var="item" Items="${list}"&gt;: writes its body for each item (a string is a
    /// comma-separated list); a Break inside ends the loop.
    /// </summary>
    public class ForEachTag : Tag
    {
        private string var;
        private IExpression items;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (items == null)
            {
                throw new MissingAttributeException("Items");
            }
            IEnumerator enumerator = items.EvaluateAsEnumerator(context);
            try
            {
                while (enumerator.MoveNext())
                {
                    if (var != null)
                    {
                        context[var] = enumerator.Current;
                    }
                    InvokeBody(writer);
                }
            }
            catch (BreakException)
            {
            }
        }

        public string Var
        {
            get { return var; }
            set { var = value; }
        }

        public IExpression Items
        {
            get { return items; }
            set { items = value; }
        }
    }
}
