namespace Galbenia.Web.Script.Core
{
    /// <summary>&lt;Choose&gt;: of its &lt;When&gt;s only the first whose Test is true runs, else &lt;Otherwise&gt;.</summary>
    public class ChooseTag : Tag
    {
        internal bool Matched;

        public override void DoTag(HtmlTextWriter writer)
        {
            Matched = false;
            InvokeBody(writer);
        }

        internal static ChooseTag Find(Tag tag, string name)
        {
            ChooseTag choose = (ChooseTag)tag.FindAncestorWithType(typeof(ChooseTag));
            if (choose == null)
            {
                throw new ScriptTagException("<" + name + "> 必须在 <Choose> 中");
            }
            return choose;
        }
    }
}
