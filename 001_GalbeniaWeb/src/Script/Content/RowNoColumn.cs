namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The row number, from 1.
    /// </summary>
    public class RowNoColumn : CustomColumn
    {
        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteText((gridView.CurRowIndex + 1).ToString());
        }
    }
}
