/*
 * Two modes; Custom is the zero value.
 */
namespace Galbenia.Web.Script
{
	public enum CuidHiMode
	{
		Custom,
		Galbenia
	}
}
