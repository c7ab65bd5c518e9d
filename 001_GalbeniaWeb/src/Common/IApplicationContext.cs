/*
 * Contract for an object that is set up from an HttpContext through Initialize.
 */
using System.Web;

namespace Galbenia.Web.Common
{
	public interface IApplicationContext
	{
		void Initialize(HttpContext context);
	}
}
