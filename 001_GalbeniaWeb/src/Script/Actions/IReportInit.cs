namespace Galbenia.Web.Script.Actions
{
    /// <summary>
    /// Supplies a site's print parameters (Settings.ReportInit).
    /// </summary>
    public interface IReportInit
    {
        /// <summary>Adds the master fields every report can print.</summary>
        void AddMasterFields(HashObject fields);

        void SetReportParams(ReportParams reportParams);
    }
}
