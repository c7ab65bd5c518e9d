/*
 * Runs the body once for each integer from Begin to End inclusive, moving by Step. When Var is
 * set, it stores the current integer in the context under Var first. A BreakException thrown from
 * the body ends the loop quietly.
 */
namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;For Var="i" Begin="1" End="10" Step="1"&gt;: writes its body for each value from Begin to
    /// End inclusive; a Break inside ends the loop.
    /// </summary>
    public class ForTag : Tag
    {
        private string var;
        private int begin;
        private int end;
        private int step = 1;

        public override void DoTag(HtmlTextWriter writer)
        {
            // A zero step would never pass End, so it is refused.
            if (step == 0)
            {
                throw new ScriptTagException("Step 不能为 0");
            }
            try
            {
                // The sign of Step picks the test. Begin 10, End 1, Step -3 gives 10, 7, 4, 1. A
                // Begin already past End in Step's direction runs nothing.
                for (int i = begin; step > 0 ? i <= end : i >= end; i += step)
                {
                    if (var != null)
                    {
                        context[var] = i;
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

        public int Begin
        {
            get { return begin; }
            set { begin = value; }
        }

        public int End
        {
            get { return end; }
            set { end = value; }
        }

        public int Step
        {
            get { return step; }
            set { step = value; }
        }
    }
}
