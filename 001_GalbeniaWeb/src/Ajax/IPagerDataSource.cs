/*
 * Declares optional pager data source capabilities: current page index, query state, settings and
 * grid configuration; PagerInfo type-tests for some of them and adds their results to its output.
 */
using Galbenia.Collections;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Ajax
{
	/// <summary>
	/// 取得分页数据源当前页码。
	/// </summary>
	public interface IPagerDataSourceGetPageIndex
	{
		int GetPageIndex();
	}

	public interface IPagerDataSourceGetQueryState
	{
		object GetQueryState();
	}

	public interface IPagerDataSourceGetSettings
	{
		object GetSettings();
	}

	public interface IPagerDataSourceGridConfig
	{
		void DoGridConfig(IHashObject gridInfo, GridConfigData gridConfig);
	}
}
