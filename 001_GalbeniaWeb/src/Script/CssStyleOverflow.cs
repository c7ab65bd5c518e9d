/*
 * String constants for the CSS overflow values auto, hidden and scroll.
 */
namespace Galbenia.Web.Script
{
	internal static class CssStyleOverflow
	{
		public const string Auto   = "auto";
		public const string Hidden = "hidden";
		public const string Scroll = "scroll";
	}
}
