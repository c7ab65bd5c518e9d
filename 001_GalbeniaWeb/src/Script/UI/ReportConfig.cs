namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Print settings sent to the client as ReportConfig in the client settings.
    /// </summary>
    public class ReportConfig : HashObject
    {
    }
}
