namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// Runs its body in place.
    /// </summary>
    public class PanelCaption : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            InvokeBody(writer);
        }
    }
}
