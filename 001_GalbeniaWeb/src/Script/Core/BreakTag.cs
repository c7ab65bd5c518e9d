namespace Galbenia.Web.Script.Core
{
    /// <summary>&lt;Break/&gt; ends the enclosing loop.</summary>
    public class BreakTag : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            throw new BreakException();
        }
    }
}
