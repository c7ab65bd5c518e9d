namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A tag whose ListItem children add themselves to Items.
    /// </summary>
    public interface ITagWithListItems
    {
        ListItemCollection Items { get; }
    }
}
