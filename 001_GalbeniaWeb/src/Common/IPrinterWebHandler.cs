namespace Galbenia.Web.Common
{
	/// <summary>
	/// 打印 web handler
	/// </summary>
	public interface IPrinterWebHandler
	{
		/// <summary>
		/// Returns print settings for a named report.
		/// </summary>
		PrintInfo GetPrintInfo(string reportName);
	}
}
