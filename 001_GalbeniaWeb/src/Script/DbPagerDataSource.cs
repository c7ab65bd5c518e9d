/*
 * Pager data sources that run a database query once, keep the resulting DataTable in a
 * per-session, per-pager cache, and serve counts, pages and column summaries from that table's
 * DefaultView. GetQueryData is the hub for all of them: on a cache miss it opens a DbHelper, runs
 * the query, lets an optional after-load hook replace the table, sets the view's sort and row
 * filter, and caches the result. New query parameters, or new orders when memory sorting is off,
 * drop the cache so the next read queries again. DbPagerDataSource can also rebuild the table with
 * grouped subtotal rows. DbPagerInfo finds a source by pager ID in the session and edits rows of
 * its cached table in place.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;
using Galbenia.Common;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
	//
	// 通过 Sql 查询语句填充 DatagridPlus 的分页数据源基类。
	//
	[Serializable]
	public abstract class DbPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataCalcSummary,
		IPagerDataSourceGetQueryParams, IPagerDataSourceServerBinding, IPagerDataSourceSupportsShowAll, IMemoryPagerDataSource
	{
		//
		// 执行查询，返回数据 DataTable
		//
		// 参数：
		// 
		// dbHelper
		// 传入数据库操作对象。
		//
		// 返回值
		// 返回查询到的 DataTable。
		//
		protected abstract DataTable DoQuery(DbHelper dbHelper);

		//
		// 获取当前的查询参数
		//
		// 返回值
		// 返回当前的查询参数。
		//
		public abstract object GetQueryParams();

		/// <summary>
		/// Not serialized, so after the source is deserialized this and showAll read false and
		/// GetItemList falls back to the plain item-list form.
		/// </summary>
		[NonSerialized]
		private bool serverBinding;
		[NonSerialized]
		private bool showAll;

		
		/// <summary>
		/// When true, a change of order only re-sorts the cached table's view; when false,
		/// SetOrders drops the cache and the query runs again.
		/// </summary>
		private bool useMemorySort = Settings.DbPagerDataSourceDefaultUseMemorySort;
		//
		// 如果 DataTable 数据源的数据过大（比如超过 200K），可将此属性设为 false，通过 Sql 语句排序。
		// <para>对于分页很大的数据，建议设置为 false，否则内存消耗很大。</para>
		//
		public bool UseMemorySort
		{
			get { return useMemorySort; }
			set { useMemorySort = value; }
		}

		protected DbPagerDataSourceBase(string connectionString)
			: base(connectionString)
		{
		}

		/// <summary>
		/// Holds the table only when SessionID is null; QueryCache reads it back in that case
		/// instead of the session cache.
		/// </summary>
		[NonSerialized]
		private DataTable queryCacheForTestOnly;
		// 调试模式用的，不需要缓存，以便于调试。
		protected internal virtual DataTable GetQueryData()
		{
			// A cache hit skips the query entirely and only refreshes or resets the cached table
			// info, depending on whether a filter or an order is currently set.
			DataTable queryData = QueryCache;
			if (queryData == null)
			{
				DbHelper dbHelper = CreateDbHelper();
				try
				{
					queryData = InternalDoQuery(dbHelper);

					// The hook runs while dbHelper is still open, so it can issue further queries
					// before the helper is disposed.
					if (this is IPagerDataAfterLoad)
					{
						queryData = (this as IPagerDataAfterLoad).AfterLoad(dbHelper, queryData);
					}

					// A table with no columns is left without sort or filter. If GetDataViewSort
					// gives null or empty, the default from GetQueryViewSort is used instead.
					if (UseMemorySort && queryData != null && queryData.Columns.Count > 0)
					{
						//
						// 设置内存排序
						//
						string dataViewSort = GetDataViewSort();
						queryData.DefaultView.Sort = !string.IsNullOrEmpty(dataViewSort) ? dataViewSort : GetQueryViewSort();
					}

					if (queryData != null && queryData.Columns.Count > 0)
					{
						string dataViewFilter = GetDataViewFilter(queryData);
						queryData.DefaultView.RowFilter = dataViewFilter;
					}
					CacheDataTable(queryData);
				}
				finally
				{
					// Disposal runs even when the query or the hook throws; in that case nothing
					// is cached.
					if (dbHelper != null)
						((IDisposable)dbHelper).Dispose();
				}
			}
			else
			{
				// 如果过滤或排序存在，则更新排序表
				if (Filter != null || Order != null)
				{
					SessionCacheManager.UpdateTableInfo(queryData);
				}
				else
				{
					SessionCacheManager.ResetTableInfo(queryData);
				}
			}
			return queryData;
		}

		//
		// 缓存数据
		//
		// 缓存数据到CacheManager。
		protected internal void CacheDataTable(DataTable queryCache)
		{
			if (SessionID != null)
			{
				// The name is the session ID and pager ID joined by an underscore, for example
				// "abc" and "grid1" give "abc_grid1"; InvalidateCache builds the same name to drop
				// the table info, so both places must agree.
				queryCache.TableName = SessionID + "_" + PagerId;
				// Stale table info under this name is dropped before the table is replaced, so
				// the info then kept is the new table's sort and filter.
				DataTableCache.RemoveTableInfo(queryCache.TableName);
				SessionCacheManager.Add(SessionID, PagerId, queryCache);
			}
			else
			{ // debug
				queryCacheForTestOnly = queryCache;
			}
		}

		//
		// 处理内存排序的默认排序
		//
		protected internal virtual string GetQueryViewSort()
		{
			// Empty means no default in-memory order; a derived class can return a DataView sort
			// expression to use when no order is set.
			return string.Empty;
		}

		//
		// 获取查询结果的缓存
		//
		public DataTable QueryCache
		{
			get
			{
				// Only reads the cache and never runs the query, unlike QueryData; it yields null
				// when nothing is cached yet.
				if (SessionID != null)
					return (DataTable)SessionCacheManager.Get(SessionID, PagerId);
				else
					return queryCacheForTestOnly;
			}
		}

		//
		// 获取查询结果
		//
		public DataTable QueryData
		{
			get { 
				return GetQueryData(); 
			}
		}

		/// <summary>
		/// Virtual step between GetQueryData and the abstract DoQuery, so a derived class can wrap
		/// or replace how the query runs.
		/// </summary>
		protected internal virtual DataTable InternalDoQuery(DbHelper dbHelper)
		{
			return DoQuery(dbHelper);
		}

		//
		// 清除已经执行过查询并缓存的结果
		//
		public override void InvalidateCache()
		{
			// Both the cached table and its table info are dropped, so the next GetQueryData runs
			// the query again.
			SessionCacheManager.Remove(SessionID, PagerId);
			DataTableCache.RemoveTableInfo(SessionID + "_" + PagerId);
		}

		/// <summary>
		/// Only consulted in reporting mode: if set to false there, SetQueryParams keeps the cached
		/// table instead of forcing a new query.
		/// </summary>
		private bool needRequeryWhenReporting = true;

		//
		// 报表模式下是否应重新执行查询。
		// <para>如果已经有查询数据，默认为 true。</para>
		//
		public bool NeedRequeryWhenReporting
		{
			get { return needRequeryWhenReporting; }
			set { needRequeryWhenReporting = value; }
		}

		//
		// 设置 queryParams。
		//
		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			// Outside reporting mode new parameters always drop the cache.
			if (!IsReporting || NeedRequeryWhenReporting)
				InvalidateCache();
		}

		//
		// 设置排序列。
		//
		public override void SetOrders(DataOrder[] orders)
		{
			base.SetOrders(orders);

			// The current row filter is captured before any invalidation, so it can be put back on
			// the table that GetQueryData returns, whether re-queried or merely re-sorted.
			string lastDataViewFilter = LastDataViewFilter;

			if (!UseMemorySort)
			{
				InvalidateCache();
			}

			DataTable queryData = GetQueryData();
			if (UseMemorySort)
			{
				if (queryData != null && queryData.Columns.Count > 0)
				{
					// With the zh-CN culture set on the table, string columns in the view sort by
					// that culture's comparison rules.
					queryData.Locale = System.Globalization.CultureInfo.GetCultureInfo("zh-CN"); // 设置本地化
					queryData.DefaultView.Sort = GetDataViewSort();
				}
				SessionCacheManager.UpdateCacheInfo(queryData); //缓存信息也要更新，否则排序失效。
			}

			// If no table was cached beforehand there is no previous filter, and the filter
			// GetQueryData set stays in place.
			if (!string.IsNullOrEmpty(lastDataViewFilter))
			{
				queryData.DefaultView.RowFilter = lastDataViewFilter;
			}
		}

		//
		// 设置过滤列。
		//
		public override void SetFilter(DataFilter filter)
		{
			base.SetFilter(filter);

			if (filter == null) // 过滤为 null 时直接返回。
				return;

			DataTable queryData = GetQueryData();
			if (queryData.Columns.Count == 0) // 当不执行查询时，直接返回。
				return;

			// Built by GetDataViewFilter, which derived classes may override; the tree grid, for
			// example, appends its root condition.
			string filterSting = GetDataViewFilter(queryData);
			try
			{
				queryData.DefaultView.RowFilter = filterSting;
			}
			catch (Exception ex)
			{
				// A bad filter expression from DataView is rethrown with the filter text in the
				// message.
				throw new InvalidOperationException(string.Format("设置过滤失败，“{0}”", filterSting), ex);
			}

			SessionCacheManager.UpdateCacheInfo(queryData);
		}

		/// <summary>
		/// Reads only the cache, so it never triggers a query; null when nothing is cached.
		/// </summary>
		private string LastDataViewFilter
		{
			get 
			{
				DataTable queryData = QueryCache;
				return queryData == null ? null : queryData.DefaultView.RowFilter;
			}
		}

		void IPagerDataSourceServerBinding.SetServerBinding(bool value)
		{
			serverBinding = value;
		}

		void IPagerDataSourceServerBinding.SetShowAll(bool value)
		{
			showAll = value;
		}

		public override int GetItemCount()
		{
			DataTable queryData = GetQueryData();
			// Counted on the view, so rows removed by the row filter are not included.
			return queryData.DefaultView.Count;
		}

		public override object GetItemList(int first, int count)
		{
			DataTable queryData = GetQueryData();
			// Three result shapes: without server binding an item list, with server binding an
			// object list for the requested range, and with show-all the whole DataTable.
			if (!serverBinding)
			{
				return DbHelper.DataTableToItemList(queryData, first, count);
			}
			else if (!showAll)
			{
				// A negative count is replaced by the table's total row count, so the rest of the
				// rows from first are returned.
				if (count < 0)
					count = queryData.Rows.Count;
				return DbHelper.DataTableToObjectList(queryData, first, count);
			}
			else
			{
				return queryData;
			}
		}

		/// <summary>
		/// Summaries use the same table as paging unless a derived class supplies another one.
		/// </summary>
		protected internal virtual DataTable GetQueryDataForSummary()
		{
			return GetQueryData();
		}

		/// <summary>
		/// Count items take the view's row count at once; Sum, Average, Max and Min items that have
		/// no preset value are filled in a single pass over the view rows. Items that already carry
		/// a value are left as they are.
		/// </summary>
		void IPagerDataCalcSummary.CalcSummaryItems(SummaryItemCollection items)
		{
			DataTable queryData = GetQueryDataForSummary();
			DataView dataView = queryData.DefaultView;
			int rowCount = dataView.Count;

			List<SummaryItem> noValueItems = new List<SummaryItem>();
			foreach (SummaryItem item in items)
			{
				if (FieldNameIgnoreCase)
				{
					// The lowercased field name is written back to the item itself, so it stays
					// changed after this call.
					item.DataField = item.DataField.ToLower();
				}
				if (item.Value == null)
				{
					if (item.SummaryKind == SummaryKind.Count)
						item.Value = rowCount;
					else if (item.SummaryKind == SummaryKind.Sum || item.SummaryKind == SummaryKind.Average
						|| item.SummaryKind == SummaryKind.Max || item.SummaryKind == SummaryKind.Min)
					{
						item.Value = null;
						noValueItems.Add(item);
					}
				}
			}

			// When the source implements this interface, rows it rejects contribute nothing to any
			// summary.
			IPagerDataCalcSummaryRowFilter filter = this as IPagerDataCalcSummaryRowFilter;
			if (noValueItems.Count > 0)
			{
				IList<SummaryItem> errorItems = new List<SummaryItem>();
				IList<SummaryItem> overflowItems = new List<SummaryItem>();
				for (int index = 0; index < rowCount; index++)
				{
					DataRow row = dataView[index].Row;
					if (filter == null || filter.FilterRow(row))
					{
						foreach (SummaryItem item in noValueItems)
						{
							object data = row[item.DataField];
							// Nulls, DBNull, infinities and NaN are skipped, so they neither count
							// as zero nor break Max or Min.
							if ((data != null) && !(data is DBNull) && !NumberUtils.IsInfinityOrNaN(data))
							{
								object itemValue = item.Value;
								// The first usable value seeds the item; later values replace it
								// when CompareTo says they are larger (Max) or smaller (Min).
								if (item.SummaryKind == SummaryKind.Max || item.SummaryKind == SummaryKind.Min)
								{
									IComparable value;
									if (itemValue != null)
									{
										value = (IComparable)itemValue;
									}
									else
									{
										value = (IComparable)data;
										item.Value = data;
									}
									if (item.SummaryKind == SummaryKind.Max && value.CompareTo(data) < 0)
									{
										item.Value = data;
									}
									else if (item.SummaryKind == SummaryKind.Min && value.CompareTo(data) > 0)
									{
										item.Value = data;
									}
								}
								else
								{
									decimal value = 0.0M;
									if (data is string)
									{
										string strValue = data as string;
										// A string that does not parse adds zero; the text "****"
										// also marks the item, which is set to "****" once the
										// pass ends.
										if (!decimal.TryParse(strValue, out value))
										{
											if ((strValue == "****")
												&& !errorItems.Contains(item))
												errorItems.Add(item);
										}
									}
									else
									{
										try
										{
											// A value too large for decimal is skipped only for
											// this item, and the loop goes on with the next item.
											value = (decimal)Convert.ChangeType(data, typeof(decimal));
										}
										catch (OverflowException)
										{
											continue;
										}
									}
									decimal curValue = (itemValue == null) ? 0.0M : (decimal)itemValue;
									try
									{
										// An overflow on the running total marks the item, which
										// ends up null once the pass ends.
										item.Value = curValue + GetValueForSummary(item.DataField, value);
									}
									catch (OverflowException)
									{
										if (!overflowItems.Contains(item))
											overflowItems.Add(item);
									}
								}
							} // (data != null)
						}
					}
				}

				foreach (SummaryItem item in noValueItems)
				{
					if (item.SummaryKind == SummaryKind.Average && rowCount > 0 && item.Value != null)
					{
						// Rounded to two places with the default banker's rounding, for example a
						// sum of 10 over 3 rows gives 3.33.
						item.Value = Math.Round((decimal)item.Value / (decimal)rowCount, 2);
					}
				}

				// Error markers are applied before overflow, so an item in both lists ends as
				// null.
				foreach (SummaryItem item in errorItems)
				{
					item.Value = "****";
				}
				foreach (SummaryItem item in overflowItems)
				{
					item.Value = null;
				}
			} // (noValueItems.Count > 0)
		}

		/// <summary>
		/// The derived-class rounding hook is consulted only when the global setting turns it on.
		/// </summary>
		private decimal GetValueForSummary(string dataField, decimal value)
		{
			if (!Settings.DbPagerDataSourceRoundValueForSummary)
				return value;
			else
				return DoGetValueForSummary(dataField, value);
		}

		// 派生类可以覆盖此方法
		protected virtual decimal DoGetValueForSummary(string dataField, decimal value)
		{
			return value;
		}

		/// <summary>
		/// Builds one hash per table row holding the listed columns plus "__rowIndex", the row's
		/// position in Rows rather than in the view. Rows whose decimal column is DBNull are left
		/// out, and an exception is thrown if the list contains no decimal column.
		/// </summary>
		internal IHashObjectList GetPreloadItems(string fields)
		{
			DataTable table = this.QueryData;
			IHashObjectList lists = new HashObjectList();
			IList<DataColumn> columnList = new List<DataColumn>();
			string[] columns = fields.Split(',');
			DataColumn tmpColumn = null;
			foreach (string column in columns)
			{
				// Empty entries, such as those from a trailing comma, are ignored.
				if (string.IsNullOrEmpty(column))
					continue;
				var curColumn = table.Columns[column];
				columnList.Add(curColumn);
				if (curColumn.DataType == typeof(decimal))
				{
					// When several listed columns are decimal, the last one decides which rows are
					// skipped.
					tmpColumn = curColumn;
				}
			}
			if (tmpColumn == null)
				throw new Exception(fields + " 中没有金额字段");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
				object data = row[tmpColumn];
				if (data == DBNull.Value)
					continue;
				HashObject hash = new HashObject();
				hash["__rowIndex"] = i;
                foreach (DataColumn column in columnList)
                {
                    hash[column.ColumnName] = row[column];
                }
                lists.Add(hash);
            }
			return lists;
		}

		/// <summary>
		/// Reports this source as memory-paged to callers that check the interface.
		/// </summary>
		bool IMemoryPagerDataSource.GetIsMemoryPager()
		{
			return true;
		}
	}
	//
	// 从数据库 Sql 查询填充 DatagridPlus 的分页数据源。
	//
	[Serializable]
	public abstract class DbPagerDataSource : DbPagerDataSourceBase
	{
		/// <summary>
		/// Starts as an empty HashObject and is replaced by whatever SetQueryParams receives.
		/// </summary>
		protected IHashObject queryParams;

		protected DbPagerDataSource(string connectionString)
			: base(connectionString)
		{
			this.queryParams = new HashObject();
			PagerDataSourceState = PagerDataSourceState.Normal;
		}

		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			this.queryParams = queryParams;
		}

		protected internal override DataTable GetQueryData()
		{
			DataTable queryData = base.GetQueryData();
			// The "__subtotal" column marks a table that has already been converted, so in
			// Subtotal state the conversion and re-caching happen only once per cached table.
			if ((PagerDataSourceState == PagerDataSourceState.Subtotal) &&
				!queryData.Columns.Contains("__subtotal"))
			{
				queryData = ConvertToSubtotalByGroups(queryData, groupFields, subtotalFields);
				CacheDataTable(queryData);
			}
			return queryData;
		}

		protected internal override void CancelSubtotal()
		{
			base.CancelSubtotal();
			DataTable table = GetQueryData();
			if (table.Columns.Contains("__subtotal"))
			{
				// Walks backwards so that removing a row does not shift the rows still to be
				// visited; rows with a non-empty "__subtotal" are the subtotal rows.
				for (int i = table.Rows.Count - 1; i >= 0; i--)
				{
					if (!string.IsNullOrEmpty(table.Rows[i]["__subtotal"].ToString()))
					{
						table.Rows.RemoveAt(i);
					}
				}
				table.Columns.Remove("__subtotal");
			}
			CacheDataTable(table);
		}

		public override object GetQueryParams()
		{
			return queryParams;
		}

		/// <summary>
		/// Returns the input unchanged when either list is null or empty. Otherwise the rows are
		/// copied into a new table in group order, and each innermost group is followed by its
		/// subtotal row.
		/// </summary>
		protected DataTable ConvertToSubtotalByGroups(DataTable table, List<string> groupFields, List<string> subtotalFields)
		{
			if ((groupFields == null) || (groupFields.Count == 0) || (subtotalFields == null) || (subtotalFields.Count == 0))
			{
				return table;
			}
			DataTable table2 = new DataTable();
			// The marker column is added to the source table itself, so copied ItemArray values
			// line up with the new table's columns.
			table.Columns.Add("__subtotal");
			foreach (DataColumn column in table.Columns)
			{
				DataColumn column2 = new DataColumn
				{
					DataType = column.DataType,
					Caption = column.Caption,
					ColumnName = column.ColumnName
				};
				table2.Columns.Add(column2);
			}
			DataRow[] array = new DataRow[table.Rows.Count];
			table.Rows.CopyTo(array, 0);
			// GroupByFields takes the fields off the list it gets, so it gets a copy and the
			// source's own list serves the next query as well.
			List<DataRow>[] listArray = GroupByFields(array, new List<string>(groupFields), subtotalFields, groupFields[0]);
			foreach (List<DataRow> list in listArray)
			{
				foreach (DataRow row in list)
				{
					DataRow row2 = table2.NewRow();
					row2.ItemArray = row.ItemArray;
					table2.Rows.Add(row2);
				}
			}
			return table2;
		}

		/// <summary>
		/// Takes the first field off the list and buckets the rows by that field's string value.
		/// For the last field it appends a subtotal row to each bucket; otherwise it recurses into
		/// each bucket with the remaining fields.
		/// </summary>
		private List<DataRow>[] GroupByFields(DataRow[] rows, List<string> groupFields, List<string> subtotalFields, string firstGroupField)
		{
			string value = groupFields[0];
			groupFields.RemoveAt(0);
			Dictionary<string, List<DataRow>> dictionary = new Dictionary<string, List<DataRow>>();
			foreach (DataRow row in rows)
			{
				string key = (row[value] == null) ? "" : row[value].ToString();
				List<DataRow> list;
				if (!dictionary.TryGetValue(key, out list))
				{
					list = new List<DataRow>();
					dictionary.Add(key, list);
				}
				list.Add(row);
			}
			List<DataRow>[] rowsArray = new List<DataRow>[dictionary.Values.Count];
			dictionary.Values.CopyTo(rowsArray, 0);

			List<List<DataRow>> rowsList = new List<List<DataRow>>();
			if (groupFields.Count == 0)
			{
				rowsList.AddRange(rowsArray);
				for (int i = rowsArray.Length - 1; i >= 0; i--)
				{
					List<DataRow> list2 = rowsArray[i];
					DataRow row2 = list2[0].Table.NewRow();
					foreach (DataRow row3 in list2)
					{
						decimal num;
						foreach (string str2 in subtotalFields)
						{
							// A new row starts with DBNull, whose text does not parse, so the
							// first addition starts from 0; for example, amounts 5 and 7 give
							// 0+5=5, then "5" parses back and 5+7=12.
							decimal.TryParse((row2[str2] == null) ? "0" : row2[str2].ToString(), out num);
							row2[str2] = num + Convert.ToDecimal(row3[str2]);
						}
					}
					// The label goes into the first group field and the row is marked with
					// "__subtotal" = 1, which CancelSubtotal uses later to find and remove it.
					row2[firstGroupField] = "小计：";
					row2["__subtotal"] = 1;
					list2.Add(row2);
				}
				return rowsArray;
			}
			foreach (List<DataRow> list2 in rowsArray)
			{
				// Each bucket gets its own copy of the remaining fields, because the recursive
				// call removes entries from the list it receives.
				List<string> list3 = new List<string>();
				list3.AddRange(groupFields.ToArray());
				rowsList.AddRange(GroupByFields(list2.ToArray(), list3, subtotalFields, firstGroupField));
			}
			return rowsList.ToArray();
		}
	}
	//
	// 从数据库 Sql 查询填充 DatagridPlus 的分页数据源。
	//
	//
	// <para>
	// 创建 DbPagerDataSource 派生类的常见步骤:<br />
	// <br />
	// 1、定义一个继承于 DbPagerDataSource；<br />
	// 2、重写 DoQuery()，该方法返回结果集 DataTable；<br />
	// （可选）3、重写 GetQueryParams()。<br />
	// </para>
	//
	//
	// <para>
	// 示例：<br />
	// public class CustomerDataSource :
	// <paramref name="DbPagerDataSource" />
	// {<br />
	// protected override DataTable DoQuery(DbHelper dbHelper)<br />
	// {<br />
	// FindClauseBuilder clause = new FindClauseBuilder();<br />
	// clause.Append("SELECT * FROM Custom");<br />
	// clause.Append("{#WHERE concat(CompanyNo, CompanyName)  LIKE '%' + ? + '%'}", queryParams.GetString("Keyword"));<br />
	// return dbHelper.ExecuteDataTable(clause);<br />
	// }
	// }<br />
	// </para>
	//
	[Serializable]
	public abstract class DbPagerDataSource<T> : DbPagerDataSourceBase
		where T : new()
	{
		protected T queryParams;

		protected DbPagerDataSource(string connectionString)
			: base(connectionString)
		{
			// A value type keeps its default, since default(T) boxes to non-null; a reference type
			// gets a new instance.
			queryParams = default(T) != null ? default(T) : new T();
		}

		//
		// 获取当前的查询参数
		//
		// 返回值
		// 返回当前的查询参数。
		//
		public override object GetQueryParams()
		{
			return queryParams;
		}

		//
		// 设置 queryParams。
		//
		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			// The base call runs first and may drop the cache; the parameters are then kept
			// converted to T.
			this.queryParams = ConvertToType<T>(queryParams);
		}
	}

	//
	// 实现数据源的操作接口
	//
	internal static class DbPagerInfo
	{
		//
		// 获取一个 IPagerDataSource.
		//
		// pagerId
		// pager ID。
		//
		// 返回值
		// 如果找到返回 IPagerDataSource, 否则抛出异常。
		//
		public static IPagerDataSource GetPagerDataSource(string pagerId)
		{
			// Relies on the current HTTP request's session, so it works only inside a request.
			return GetPagerDataSource(HttpContext.Current.Session, pagerId);
		}

		private static IPagerDataSource GetPagerDataSource(HttpSessionState session, string pagerId)
		{
			PagerInfo pagerInfo = Controller.GetPagerInfo(session, pagerId);
			return pagerInfo.DataSource;
		}

		private static DbPagerDataSourceBase GetDbPagerDataSource(HttpSessionState session, string pagerId)
		{
			IPagerDataSource dataSource = GetPagerDataSource(session, pagerId);
			// Callers below need the cached DataTable, which only DbPagerDataSourceBase exposes.
			if (!(dataSource is DbPagerDataSourceBase))
				throw new InvalidOperationException("dataSource 不是 DbPagerDataSource，而是 " + dataSource.GetType());
			return (DbPagerDataSourceBase)dataSource;
		}

		//
		// 获取一个 DataTable.
		//
		// session
		// session 管理器。
		//
		// pagerId
		// pager ID。
		//
		// 返回值
		// 如果找到返回数据源的 DataTable。
		//
		public static DataTable GetDbPagerDataTable(HttpSessionState session, string pagerId)
		{
			return GetDbPagerDataSource(session, pagerId).QueryData;
		}

		//
		// 获取一个 DataTable.
		//
		// session
		// session 管理器。
		//
		// pagerId
		// pager ID。
		//
		// 返回值
		// 如果找到返回数据源的 DataTable。
		//
		private static DataTable GetDbPagerQueryCache(HttpSessionState session, string pagerId)
		{
			// Reads only what is already cached, so the row edits below never trigger a query.
			return GetDbPagerDataSource(session, pagerId).QueryCache;
		}

		//
		// 增加一行数据到数据源的缓存中
		//
		// pagerId
		// Pager ID。
		//
		// data
		// 行数据。
		//
		public static void AddRowToPagerDataSourceCache(HttpSessionState session, string pagerId, HashObject data)
		{
			// When nothing is cached the row is not added, but UpdateTableCache is still called.
			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				DataRow row = table.NewRow();
				UpdateRowData(table, row, data);
				table.Rows.Add(row);
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		//
		// 指定位置插入一行数据到数据源的缓存中
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		// data
		// 行数据。
		// 
		// index
		// 索引。
		public static void InsertRowToPagerDataSourceCache(HttpSessionState session, string pagerId, HashObject data, int index)
		{
			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				DataRow row = table.NewRow();
				UpdateRowData(table, row, data);
				// The index counts positions in Rows, not in the sorted or filtered view.
				table.Rows.InsertAt(row, index);
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		private static void UpdateRowData(DataTable table, DataRow row, HashObject data)
		{
			foreach (DataColumn col in table.Columns)
			{
				string colName = col.ColumnName;
				// Only keys that match column names are copied, and null values are stored as
				// DBNull; columns missing from data keep the new row's defaults.
				if (data.ContainsKey(colName))
				{
					object dataValue = data[colName];
					row[col] = dataValue ?? DBNull.Value;
				}
			}
		}

		//
		// 修改数据源中一行数据
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		// keyField
		// 包含键值的字段名。
		//
		// data
		// 修改后的数据。
		public static void ModifyRowInPagerDataSourceCache(HttpSessionState session, string pagerId, string keyField, HashObject data)
		{
			if (data.Keys.Count == 0)
				throw new InvalidOperationException("数据至少要有一个字段");

			object keyValue = data[keyField];
			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				DataRow row = FindRow(table, keyField, keyValue);
				if (row != null)
				{
					UpdateRowData(table, row, data);
				}
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		/// <summary>
		/// Linear scan returning the first row whose keys all match by Equals, so key values must
		/// already be converted to the column types.
		/// </summary>
		private static DataRow FindRow(DataTable table, string[] keyFields, object[] keyValues)
		{
			foreach (DataRow row in table.Rows)
			{
				bool same = true;
				for (int i = 0; i < keyFields.Length; i ++)
				{
					string keyField = keyFields[i];
					object keyValue = keyValues[i];
					if (!keyValue.Equals(row[keyField]))
					{
						same = false;
						break;
					}
				}
				if (same)
					return row;
			}
			return null;
		}

		private static DataRow FindRow(DataTable table, string keyField, object keyValue)
		{
			keyValue = ChangeKeyValueType(keyField, keyValue, table);

			foreach (DataRow row in table.Rows)
			{
				if (keyValue.Equals(row[keyField]))
					return row;
			}
			return null;
		}

		private static object ChangeKeyValueType(string keyField, object keyValue, DataTable table)
		{
			// Convert.ChangeType does not turn a string into a Guid, so that case is built
			// directly; other values are converted to the column type, for example "42" becomes 42
			// for an Int32 column.
			Type dataType = table.Columns[keyField].DataType;
			if (keyValue != null && keyValue.GetType() == typeof(string) && dataType == typeof(Guid))
				return new Guid((string)keyValue);
			else
				return Convert.ChangeType(keyValue, dataType);
		}

		// 修改数据源中一行数据
		public static void ModifyRowInPagerDataSourceCache(HttpSessionState session, string pagerId, string[] keyFields, HashObject data)
		{
			int keyCount = keyFields.Length;
			// Only the number of fields is checked, not whether every key field is present.
			if (data.Keys.Count < keyCount)
				throw new InvalidOperationException("数据至少要有 " + keyCount + " 个字段");

			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				object[] keyValues = new object[keyCount];
				for (int i = 0; i < keyCount; i++)
				{
					string keyField = keyFields[i];
					keyValues[i] = ChangeKeyValueType(keyField, data[keyField], table);
				}
				DataRow row = FindRow(table, keyFields, keyValues);
				if (row != null)
				{
					UpdateRowData(table, row, data);
				}
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		//
		// 删除源中一行数据
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		// keyFields
		// 包含键值的字段名。 
		//
		// data
		// 修改后的数据。
		public static void DeleteRowInPagerDataSourceCache(HttpSessionState session, string pagerId, string[] keyFields, HashObject data)
		{
			int keyCount = keyFields.Length;
			if (data.Keys.Count < keyCount)
				throw new InvalidOperationException("数据至少要有 " + keyCount + " 个字段");

			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				object[] keyValues = new object[keyCount];
				for (int i = 0; i < keyCount; i++)
				{
					string keyField = keyFields[i];
					keyValues[i] = ChangeKeyValueType(keyField, data[keyField], table);
				}
				DataRow row = FindRow(table, keyFields, keyValues);
				if (row != null)
				{
					table.Rows.Remove(row);
				}
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		//
		// 删除源中一行数据
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		// keyField
		// 包含键值的字段名。 
		//
		// keyValue
		// 修改后的数据。
		public static void DeleteRowInPagerDataSourceCache(HttpSessionState session, string pagerId, string keyField, IComparable keyValue)
		{
			DataTable table = GetDbPagerQueryCache(session, pagerId);
			if (table != null)
			{
				DataRow row = FindRow(table, keyField, keyValue);
				if (row != null)
				{
					table.Rows.Remove(row);
				}
			}
			SessionCacheManager.UpdateTableCache(pagerId, table);
		}

		//
		// 使数据源生成的结果无效。
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		public static void InvalidatePagerDataSourceCache(HttpSessionState session, string pagerId)
		{
			// Works for any pager data source, not only the database-backed ones.
			IPagerDataSource dataSource = GetPagerDataSource(session, pagerId);
			if (dataSource != null)
				dataSource.InvalidateCache();
		}

		//
		// 使数据源生成的结果无效。
		//
		// session
		// session 管理器。
		//
		// pagerId
		// Pager ID。
		//
		public static int InvalidatePagerDataSourceCache(HttpSessionState session, string pagerId, string keyField, IComparable keyValue)
		{
			// This overload only handles DbPagerDataSource and returns -1 for anything else. After
			// invalidation, QueryData runs the query again, and the key's row index is looked up
			// in the fresh table.
			DbPagerDataSource dataSource = GetPagerDataSource(session, pagerId) as DbPagerDataSource;
			if (dataSource != null)
				dataSource.InvalidateCache();

			if (dataSource == null)
				return -1;
			return DbHelper.IndexOfRow(dataSource.QueryData, keyField, keyValue);
		}

	}

}
