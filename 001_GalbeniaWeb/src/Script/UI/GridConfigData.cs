namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A grid's stored settings (columns, widths, page size), kept as JSON.
    /// </summary>
    public class GridConfigData : HashObject
    {
    }
}
