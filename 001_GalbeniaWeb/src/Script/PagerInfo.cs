/*
 * Wraps one pager data source, stamped with a session id and a pager id, and answers pager
 * requests against it. The internal GetPagerData and SetQueryState apply reporting flags, query
 * params, orders and filter to the source. The private GetPagerData then fetches items and a
 * count, and adds extras for each optional interface the source implements. Query params reach the
 * source through PagerDataSource.SetQueryParams, or through a public SetQueryParams method found
 * by reflection and cached on this instance. Errors about missing capabilities are thrown as
 * Exception naming the source type.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using System.Reflection;
using System.Web.SessionState;
using Galbenia.Web.Validation;
using System.Diagnostics.CodeAnalysis;

namespace Galbenia.Web.Script
{
	[Serializable]
	internal class PagerInfo
	{
		private IPagerDataSource dataSource;
		internal IPagerDataSource DataSource
		{
			get { return dataSource; }
		}

		public int CreatedCount = 1;

		/// <summary>
		/// A null session throws at session.SessionID; the source gets its session id and pager id
		/// before it is stored.
		/// </summary>
		internal PagerInfo(HttpSessionState session, string pagerId, IPagerDataSource dataSource)
		{
			if (string.IsNullOrEmpty(pagerId)) {
				throw new ArgumentNullException("pagerId");
			}
			if (dataSource == null) {
				throw new ArgumentNullException("dataSource");
			}

			dataSource.SessionID = session.SessionID;
			dataSource.PagerId = pagerId;
			this.dataSource = dataSource;
		}

		internal object GetPagerData(IHashObject queryParams, DataOrder[] orders, DataFilter filter, int first, int count)
		{
			HttpContext context = HttpContext.Current;
			bool isOldReporting;
			if (context != null) {
				// Reporting is set when the user agent contains a particular substring or the
				// params carry __IsReporting true, and the second case also drops queryParams so
				// no requery happens. With no HttpContext, IsReporting is left unchanged.
				isOldReporting = context.Request.UserAgent != null && context.Request.UserAgent.IndexOf("Indy Library", StringComparison.OrdinalIgnoreCase) >= 0;
				if (queryParams != null && queryParams.GetValue<bool>("__IsReporting", false)) {
					isOldReporting = true;
					queryParams = null;
				}
				dataSource.IsReporting = isOldReporting;
			}

			bool needRequery;
			// RealRowItemCount is off while new params are applied and the page is fetched, and it
			// is set back to true before returning.
			if (needRequery = (queryParams != null)) {
				dataSource.RealRowItemCount = false;
				InvokeSetQueryParams(queryParams);
			}

			if (orders != null && dataSource is IPagerDataSort) {
				((IPagerDataSort)dataSource).SetOrders(orders);
			}

			if (dataSource is IPagerDataFilter) {
				((IPagerDataFilter)dataSource).SetFilter(filter);
			}

			// && binds tighter than ||, so the expand interfaces need a requery while
			// IPagerDataColumnExpandOnEveryPage always qualifies. Example: no queryParams and a
			// source with only IPagerDataColumnExpand gives false.
			bool hasColExpand = needRequery && (dataSource is IPagerDataColumnExpand || dataSource is IPagerDataColumnExpands) || dataSource is IPagerDataColumnExpandOnEveryPage;

			object pagerData = GetPagerData(first, count, hasColExpand, needRequery);

			if (dataSource.IsReporting) {
				if (needRequery) {
					// After a reporting requery the cache is invalidated, unless the source is a
					// DbPagerDataSourceBase whose NeedRequeryWhenReporting is false.
					if (!(dataSource is DbPagerDataSourceBase) || ((DbPagerDataSourceBase)dataSource).NeedRequeryWhenReporting) {
						dataSource.InvalidateCache();
					}
				}
			}

			dataSource.RealRowItemCount = true;
			return pagerData;
		}

		/// <summary>
		/// State is restored first and requires IPagerDataState; the filter and query params are
		/// applied after it. With getData false nothing is fetched and null is returned.
		/// </summary>
		internal object SetQueryState(object state, IHashObject queryParams, bool getData, int first, int count, DataFilter filter)
		{
			if (state != null) {
				IPagerDataState pagerState = dataSource as IPagerDataState;
				if (pagerState == null) {
					throw new InvalidOperationException(dataSource.GetType().FullName + " 没有实现接口 IPagerDataState");
				}
				pagerState.SetState(state);
			}

			//处理ColumnExpand
			bool hasColumnExpand = false;
			bool needQuery = false;
			var stateHash = state as IHashObject;
			// Both flags stay false unless state is an IHashObject and queryParams is non-null;
			// they control column expansions, queryState and sizeInfoList in the result.
			if (stateHash != null) {
				hasColumnExpand = queryParams != null && queryParams.GetValue<bool>("__NeedColumnExpand");
				needQuery = queryParams != null && queryParams.GetValue<bool>("__NeedQuery");
			}

			// SetFilter runs for any filterable source, so a null filter clears it.
			if (dataSource is IPagerDataFilter) {
				((IPagerDataFilter)dataSource).SetFilter(filter);
			}

			if (queryParams != null) {
				InvokeSetQueryParams(queryParams);
			}
			if (!getData) {
				return null;
			}
			return GetPagerData(first, count, hasColumnExpand, needQuery);
		}

		private object GetPagerData(int first, int count, bool hasColumnExpand, bool needQuery)
		{
			object itemList;
			int itemCount;

			// A negative count means all rows. A show-all source receives GetItemList(0, -1); any
			// other source has its count read first and used as the size. Example: count -1 with
			// 250 rows gives GetItemList(0, 250).
			if (count >= 0) {
				itemList = dataSource.GetItemList(first, count);
				itemCount = dataSource.GetItemCount();
			}
			else if (dataSource is IPagerDataSourceSupportsShowAll) {
				itemList = dataSource.GetItemList(0, -1);
				itemCount = dataSource.GetItemCount();
			}
			else {
				itemCount = dataSource.GetItemCount();
				itemList = dataSource.GetItemList(0, itemCount);
			}

			// Always holds itemList and itemCount; other keys appear only when their interface and
			// flag conditions hold, and pageIndex only when it is non-negative.
			IHashObject result = new HashObject();
			result["itemList"] = itemList;
			result["itemCount"] = itemCount;

			if (hasColumnExpand) {
				object columnExpands = GetDataSourceColumnExpands(dataSource);
				if (columnExpands != null) {
					result["columnExpands"] = columnExpands;
				}
			}

			if (dataSource is IPagerDataCellMerge) {
				result["cellMergeItems"] = GetDataSourceCellMergeItems(dataSource);
			}

			if (needQuery && dataSource is IPagerDataSourceGetQueryState) {
				result["queryState"] = ((IPagerDataSourceGetQueryState)dataSource).GetQueryState();
			}

			if (needQuery && dataSource is IDressGridPagerData) {
				result["sizeInfoList"] = ((IDressGridPagerData)dataSource).GetSizeInfoList();
			}

			if (dataSource is IPagerDataSourceGetPageIndex) {
				int pageIndex = ((IPagerDataSourceGetPageIndex)dataSource).GetPageIndex();
				if (pageIndex >= 0) {
					result["pageIndex"] = pageIndex;
				}
			}

			return result;
		}

		internal static object GetDataSourceCellMergeItems(object dataSource)
		{
			if (dataSource is IPagerDataCellMerge) {
				var items = new CellMergeItemCollection();
				((IPagerDataCellMerge)dataSource).AddCellMergeItems(items);
				return items.Data;
			}
			return null;
		}

		/// <summary>
		/// IPagerDataColumnExpand wins when both interfaces are implemented. An empty single Name
		/// or an empty list returns null, and in the list path an entry with an empty Name throws
		/// ArgumentException.
		/// </summary>
		internal static object GetDataSourceColumnExpands(object dataSource)
		{
			if (dataSource is IPagerDataColumnExpand) {
				var columnExpandInfo = new ColumnExpandInfo();
				((IPagerDataColumnExpand)dataSource).ExpandColumn(columnExpandInfo);
				if (!string.IsNullOrEmpty(columnExpandInfo.Name)) {
					var scriptInfo = new _ScriptColumnExpandInfo(columnExpandInfo);
					return new object[] { scriptInfo };
				}
			}
			else if (dataSource is IPagerDataColumnExpands) {
				var columnExpands = new ColumnExpandInfoList();
				((IPagerDataColumnExpands)dataSource).ExpandColumns(columnExpands);
				if (columnExpands.Count > 0) {
					var result = new object[columnExpands.Count];
					for (int i = 0; i < columnExpands.Count; i++) {
						result[i] = new _ScriptColumnExpandInfo(columnExpands[i]);
					}
					return result;
				}
			}
			return null;
		}

		private const string cMethodName = "SetQueryParams";
		/// <summary>
		/// Cached after the first reflective lookup; this stays valid because dataSource never
		/// changes after construction.
		/// </summary>
		private MethodInfo setQueryParamsMethod;
		private ParameterInfo setQueryParamsMethodParameter;
		private void InvokeSetQueryParams(IHashObject queryParams)
		{
			JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
			// A PagerDataSource gets a ParamsConverter named queryParams and its SetQueryParams
			// called directly, without reflection.
			if (dataSource is PagerDataSource) {
				var ds = (PagerDataSource)dataSource;
				ds.SetObjectConverter(new ParamsConverter(serializer, "queryParams"));
				ds.SetQueryParams(queryParams);
				return;
			}

			if (setQueryParamsMethod == null) {
				var type = dataSource.GetType();
				// Type.GetMethod by name finds only public methods and throws
				// AmbiguousMatchException when the name is overloaded. Exactly one parameter is
				// required, and its name and type drive the conversion and validation of
				// queryParams.
				var method = type.GetMethod(cMethodName);
				if (method == null) {
					ThrowErrorFormat("要求有public方法“{0}”", cMethodName);
				}
				var parameters = method.GetParameters();
				if (parameters.Length != 1) {
					ThrowErrorFormat("的方法“{0}”参数个数要求是 1，现在是 {1}", cMethodName, parameters.Length);
				}
				setQueryParamsMethodParameter = parameters[0];
				setQueryParamsMethod = method;
			}

			object param = new ParamsConverter(serializer, setQueryParamsMethodParameter.Name).ConvertObjectToType(queryParams, setQueryParamsMethodParameter.ParameterType);
			var args = new object[] { param };
			try {
				setQueryParamsMethod.Invoke(dataSource, args);
			}
			catch (Exception ex) {
				// Reflection wraps the target's exception in TargetInvocationException; the inner
				// exception is rethrown so callers see the source's own error.
				throw ex.InnerException != null ? ex.InnerException : ex;
			}
		}

		internal object GetPagerSummary()
		{
			if (!(dataSource is IPagerDataSummary)) {
				ThrowErrorFormat("没有实现 IPagerDataSummary 接口");
			}
			var list = new SummaryItemCollection();
			((IPagerDataSummary)dataSource).AddSummaryItems(list);
			// Internal and calculated summaries run after the required ones, in that order, so
			// CalcSummaryItems sees every item already added.
			if (dataSource is IPagerDataInternalSummary) {
				((IPagerDataInternalSummary)dataSource).AddSummaryItems(list);
			}
			if (dataSource is IPagerDataCalcSummary) {
				((IPagerDataCalcSummary)dataSource).CalcSummaryItems(list);
			}
			return list.Data;
		}

		internal int GetRealPagerSize()
		{
			// Forces real counting before GetItemCount and leaves the flag on afterwards.
			dataSource.RealRowItemCount = true;
			return dataSource.GetItemCount();
		}

		private void ThrowErrorFormat(string format, params object[] args)
		{
			ThrowError(string.Format(format, args));
		}

		private void ThrowError(string error)
		{
			// Messages are prefixed with the data source's full type name.
			throw new Exception("分页数据源“" + dataSource.GetType().FullName + "”" + error);
		}

		internal object GetPagerPreloadItems(string fields)
		{
			if (!(dataSource is DbPagerDataSourceBase)) {
				ThrowErrorFormat("必须是 DbPagerDataSource 类型");
			}
			return ((DbPagerDataSourceBase)dataSource).GetPreloadItems(fields);
		}
	}

	/// <summary>
	/// Copies the Name and the list references from a ColumnExpandInfo; an empty Name throws.
	/// </summary>
	public sealed class _ScriptColumnExpandInfo
	{
		public string name;
		public IList<string> captions;
		public IList<string> dataFields;
		public IList<string> reportFields;

		internal _ScriptColumnExpandInfo(ColumnExpandInfo info)
		{
			if (string.IsNullOrEmpty(info.Name)) {
				throw new ArgumentException("列展开的接口实现中要求提供 Name 值");
			}
			name = info.Name;
			captions = info.Captions;
			dataFields = info.DataFields;
			reportFields = info.ReportFields;
		}
	}
}
