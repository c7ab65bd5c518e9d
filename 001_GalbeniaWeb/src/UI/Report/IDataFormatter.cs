namespace Galbenia.Web.UI.Report
{
    /// <summary>
    /// Turns a cell's value into what the sheet shows.
    /// </summary>
    public interface IDataFormatter
    {
        object Format(object value);

        /// <summary>The cell's number format, or null for none.</summary>
        string GetCustomFormat(object value);
    }
}
