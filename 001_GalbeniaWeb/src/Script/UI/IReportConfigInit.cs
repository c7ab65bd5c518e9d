using System.Web.SessionState;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Fills the print settings sent to the client with every page.
    /// </summary>
    public interface IReportConfigInit
    {
        void Init(HttpSessionState session, ReportConfig config);
    }
}
