/*
 * Chart settings: legend positions with explicit values 0 through 13, and three chart modes
 * numbered from zero.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Script
{
	public enum ChartLegendPos
	{
		Top = 0,
		Left = 1,
		Right = 2,
		Bottom = 3,
		InsideTopLeft = 4,
		InsideTopRight = 5,
		InsideBottomLeft = 6,
		InsideBottomRight = 7,
		Float = 8,
		TopCenter = 9,
		BottomCenter = 10,
		TopFlushLeft = 11,
		BottomFlushLeft = 12,
		None = 13
	}


	public enum ChartMode
	{
		Bar,
		Pie,
		Curve
	}
}
