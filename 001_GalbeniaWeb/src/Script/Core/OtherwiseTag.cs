/*
 * Runs its body only if no earlier When in the enclosing Choose matched, then marks the Choose
 * matched.
 */
namespace Galbenia.Web.Script.Core
{
    public class OtherwiseTag : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            ChooseTag choose = ChooseTag.Find(this, "Otherwise");
            if (!choose.Matched)
            {
                choose.Matched = true;
                InvokeBody(writer);
            }
        }
    }
}
