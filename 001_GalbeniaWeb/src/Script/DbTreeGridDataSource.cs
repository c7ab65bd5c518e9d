/*
 * Tree-grid data sources built on the database pager source. The view filter is narrowed to root
 * rows, those whose parent field equals the root value; each page then takes root rows from the
 * view and appends every descendant found by a depth-first scan of the whole table. One subclass
 * keeps query parameters as an IHashObject and the other converts them to a typed T.
 */
using System;
using System.Data;
using System.Text;
using Galbenia.Common;

namespace Galbenia.Web.Script
{
	[Serializable]
	public abstract class DbTreeGridDataSourceBase : DbPagerDataSourceBase, ITreeGridPagerDataSource
	{
		public string ExpandIDField { get; set; }
		public string ExpandParentIDField { get; set; }
		public object ExpandRootValue { get; set; }

		protected DbTreeGridDataSourceBase(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue)
			: base(connectionString)
		{
			// All three values are required; a root value of empty string is still allowed and is
			// matched against ''.
			if (string.IsNullOrEmpty(expandIDField) || string.IsNullOrEmpty(expandParentIDField) || expandRootValue == null)
				throw new Exception("DbTreeGridDataSourceBase必须指定expandIDField、expandParentIDField、expandRootValue参数，不能为空.");
			this.ExpandIDField = expandIDField;
			this.ExpandParentIDField = expandParentIDField;
			this.ExpandRootValue = expandRootValue;
		}

		//根据父节点返回子列表
		private string RootFilter
		{
			// For field ParentId, an empty root gives ParentId='', the string root O'Neil gives
			// ParentId='O''Neil', and the number 0 gives ParentId=0.
			get
			{
				if (StringUtils.IsEmpty(ExpandRootValue.ToString()))
				{
					return string.Format("{0}={1}", ExpandParentIDField, "''");
				}
				else
				{
					if (ExpandRootValue.GetType() == typeof(System.String))
					{
						return string.Format("{0}='{1}'", ExpandParentIDField, ExpandRootValue.ToString().Replace("'", "''"));
					}
					else
					{
						return string.Format("{0}={1}", ExpandParentIDField, ExpandRootValue);
					}
				}
			}
		}

		protected override string GetDataViewFilter(DataTable table)
		{
			// The root condition is always applied, joined with AND to any filter the base class
			// builds.
			string filter = base.GetDataViewFilter(table);
			if (!string.IsNullOrEmpty(filter))
				return string.Format("{0} AND {1}", filter, RootFilter);
			else
				return RootFilter;
		}


		public override int GetItemCount()
		{
			DataTable queryData = GetQueryData();
			return queryData.DefaultView.Count;
		}

		public override object GetItemList(int first, int count)
		{
			DataTable queryData = GetQueryData();
			DataView dv = queryData.DefaultView;
			if (count < 0)
				count = dv.Count;
			int offset = Math.Min(count, first < dv.Count ? dv.Count - first : dv.Count);
			// A start past the end of the view restarts at zero; for example, with 25 rows, first
			// 20 and count 10 give 5 roots, while first 30 and count 10 give roots 0 to 9.
			if (first < dv.Count)
				offset = Math.Min(count, dv.Count - first);
			else
			{
				offset = Math.Min(count, dv.Count);
				first = 0;
			}
			// Clone copies only the schema, so the page's rows are added by value.
			DataTable dt = queryData.Clone();
			for (int i = 0; i < offset; i++)
			{
				DataRow dr = (queryData).DefaultView[first + i].Row;
				dt.Rows.Add(dr.ItemArray);
				// Descendants follow their root in the output, so count limits only the number of
				// roots and the result can hold more rows than that.
				buildChildData(queryData, dt, dr[ExpandIDField].ToString());
			}
			return DbHelper.DataTableToItemList(dt, 0, -1);
		}

		private void buildChildData(DataTable source,DataTable table, string id)
		{
			// Scans Rows rather than the view, so children are found even though the root filter
			// hides them from the view.
			for (int i = 0; i < source.Rows.Count; i++)
			{
				DataRow dr = source.Rows[i];
				string parentID = dr[ExpandParentIDField].ToString();
				if (parentID == id)
				{
					table.Rows.Add(dr.ItemArray);
					string id2 = dr[ExpandIDField].ToString();
					parentID = dr[ExpandParentIDField].ToString();
					// A row whose ID is empty, equals its own parent ID or equals the root value
					// is added but not descended into.
					if (id2 != parentID && !string.IsNullOrEmpty(id2)
						&& id2 != ExpandRootValue.ToString())
					{ 
						buildChildData(source, table, id2); 
					}
				}
			}
		}
	}
	//
	// 提供 TreeGrid 使用的数据源。
	//
	[Serializable]
	public abstract class DbTreeGridDataSource : DbTreeGridDataSourceBase
	{
		protected IHashObject queryParams;

		protected DbTreeGridDataSource(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue)
			: base(connectionString, expandIDField, expandParentIDField, expandRootValue)
		{
			// Starts empty and is replaced by whatever SetQueryParams receives, after the base
			// call has had a chance to drop the cache.
			queryParams = new HashObject();
		}

		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			this.queryParams = queryParams;
		}

		public override object GetQueryParams()
		{
			return queryParams;
		}
	}

    //
    // 提供 TreeGrid 使用的数据源。
    //
    // 示例：
    // public class CustomerDataSource :
    // <paramref name="DbPagerDataSource" />
    // {   
    //       public CustomerDataSource(string connectionString)
    //			: base(connectionString, "CompanyNo", "ParentCompany", "5011000000")
    //		{
    //		}
    //      
    //      #region 可选代码
    //		protected override DataTable DoQuery(DbHelper dbHelper)
    //		{   
    //          FindClauseBuilder clause = new FindClauseBuilder();
    //          clause.Append("SELECT * FROM Custom");
    //          clause.Append("{#WHERE concat(CompanyNo, CompanyName)  LIKE '%' + ? + '%'}", queryParams.GetString("Keyword"));
    //          return dbHelper.ExecuteDataTable(clause);
    //		}
    //      #endregion 可选代码
    // }
    [Serializable]
    public abstract class DbTreeGridDataSource<T> : DbTreeGridDataSourceBase
        where T : new()
    {
        protected T queryParams;

        protected DbTreeGridDataSource(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue)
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
}
