/*
 * Contract with two hooks, Check and After, each receiving a SqlExecuteItem.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Common
{
	public interface ISqlExecute
	{
		void Check(SqlExecuteItem item);

		void After(SqlExecuteItem item);
	}
}
