/*
 * Contract whose Filter method returns a bool decision for a SqlLogFilterItem.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Common
{
	public interface ISqlLogFilter
	{
		bool Filter(SqlLogFilterItem item);
	}
}
