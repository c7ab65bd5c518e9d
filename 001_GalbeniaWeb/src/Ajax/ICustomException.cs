/*
 * Contract exposing a single read-only object through the ReturnValue property.
 */
namespace Galbenia.Web.Ajax
{
	public interface ICustomException
	{
		object ReturnValue { get; }
	}
}
