/*
 * Two URL schemes, File and Resource, numbered from zero in declaration order.
 */
namespace Galbenia.Web.Common
{
	public enum UrlScheme
	{
		File,
		Resource
	}
}
