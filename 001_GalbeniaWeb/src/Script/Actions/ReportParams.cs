namespace Galbenia.Web.Script.Actions
{
    public class ReportParams
    {
        /// <summary>Print without the preview.</summary>
        public bool QuickPrint { get; set; }
    }
}
