/*
 * String constants for the CSS position values absolute and relative.
 */
namespace Galbenia.Web.Script
{
	internal static class CssStylePosition
	{
		public const string Absolute = "absolute";
		public const string Relative = "relative";
	}
}
