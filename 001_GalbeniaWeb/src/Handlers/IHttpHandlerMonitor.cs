/*
 * Hooks around script and Ajax handling. Each Before method returns a bool and outputs data, each
 * After method returns a string, and SummaryProcess receives the before and after data with the
 * HttpContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Handlers
{
	interface IHttpHandlerMonitor
	{
		bool BeforeScriptHandler(Controller controller, out string data);
		string AfterScriptHandler();

		bool BeforeAjaxHandler(object target, string methodName, object methodParams, out string data);
		string AfterAjaxHandler();

		void SummaryProcess(string beforeData, string afterData, HttpContext context);
	}
}
