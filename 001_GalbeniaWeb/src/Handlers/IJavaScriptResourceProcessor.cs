/*
 * Contract to rewrite MemoryStream content for a URL while setting an out flag, and to process a
 * URL for an HttpContext.
 */
using System.IO;
using System.Web;

namespace Galbenia.Web.Handlers
{
	interface IJavaScriptResourceProcessor
	{
		string ModifyContent(string url, MemoryStream content, out bool needAppendNotify);
		void Process(HttpContext context, string url);
	}
}
