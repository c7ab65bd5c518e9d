/*
 * Holds the ".gspx" extension as the public constant Gspx, with the leading dot included in the
 * value.
 */
using System.Web;
using System.Web.SessionState;
using Galbenia.Text;
using Galbenia.Web.Html;
using Galbenia.Web.Script;
using Galbenia.IO;
using Galbenia.Reflection;
using System.Diagnostics.CodeAnalysis;
using Galbenia.Common;
using Galbenia.Configuration;
using Galbenia.Security;

namespace Galbenia.Web.Handlers
{
	public static class ResourceExtension
	{
		public const string Gspx = ".gspx";
	}
}
