namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Runs its body in place.
    /// </summary>
    public class Hotkey : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            InvokeBody(writer);
        }
    }
}
