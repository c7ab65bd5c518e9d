/*
 * CSS length units, with Pixel as the zero value and Percent as the other.
 */
namespace Galbenia.Web.Script
{
	public enum CssLengthUnit
	{
		Pixel,
		Percent
	}
}
