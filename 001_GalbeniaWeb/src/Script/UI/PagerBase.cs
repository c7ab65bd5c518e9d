/*
 * Base pager control that renders a div using the Pager CSS class and script type, and publishes
 * paging settings to the client. The DataSource object is accepted untyped and is cast to
 * IPagerDataSource by InitDataSource only on the first call to the item count or first-page
 * methods. That step also records the page URL and stores a PagerInfo in session under pi_ plus
 * the client id. The item count is fetched from the source once and then cached.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script.UI {

	public class PagerBase : WebControl {
		
		#region fields

		protected String cPager = "Pager";
		private String target;
		private Int32 pageSize = 10;
		private Int32 maxPageSize = Settings.GridPagerDefaultMaxPageSize;
		private bool saveQueryParams = Settings.GridDefaultSavedQueryParams;
		private Int32 numericButtonCount = 10;
		/// <summary>
		/// Stays null until InitDataSource succeeds; after that, a new DataSource value is not
		/// picked up.
		/// </summary>
		public IPagerDataSource dataSource;
		private Object dataSourceObj;
		/// <summary>
		/// -1 means the count has not been fetched yet; a count of 0 is cached like any other
		/// value.
		/// </summary>
		private Int32 itemCountCache = -1;
		#endregion
		
		#region properties
		
		public String Target {
			get { return target; }
			set { target = value; }
		}

		public Int32 NumericButtonCount {
			get { return numericButtonCount; }
			set { numericButtonCount = value; }
		}

		public Int32 PageSize {
			get { return pageSize; }
			set { pageSize = value; }
		}

		public Int32 MaxPageSize {
			get { return maxPageSize; }
			set { maxPageSize = value; }
		}
		
		public bool SaveQueryParams {
			get { return saveQueryParams; }
			set { saveQueryParams = value; }
		}

		public Object DataSource {
			get { return dataSourceObj; }
			set { dataSourceObj = value; }
		}

		public bool ShowQueryTips { get; set; }
		#endregion
		
		#region framework

		#region method overriding
			
		protected override String GetCssClass() {
			return cPager;
		}
		
		protected override String GetScriptTypeName() {
			return cPager;
		}
		
		protected override void BeginRender(HtmlTextWriter writer) {
			base.BeginRender(writer);
            writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer) {
			base.EndRender(writer);
            writer.WriteEndTag();
		}

		#endregion

		internal Object GetDataSourceFirstPageItemList() {
			return GetDataSourceFirstPageItemList(null);
		}

		/// <summary>
		/// Unless no source is set, it drops cached data, applies any default order, and asks for
		/// the first pageSize items from offset 0.
		/// </summary>
		public virtual object GetDataSourceFirstPageItemList(DataOrder defaultDataOrder) {
			InitDataSource();
			if (dataSource == null) return null;

			dataSource.InvalidateCache();
			if (defaultDataOrder != null && dataSource is IPagerDataSort) {
				((IPagerDataSort)dataSource).SetOrders(new DataOrder[] { defaultDataOrder });
			}
			return dataSource.GetItemList(0, pageSize);
		}

		internal int GetDataSourceItemCount() {
			InitDataSource();
			if (dataSource == null) return 0;
			if (itemCountCache < 0) {
				itemCountCache = dataSource.GetItemCount();
			}
			return itemCountCache;
		}

		internal void InitDataSource() {
			// Nothing to do when the source is already resolved or no object was assigned.
			if (dataSource != null || dataSourceObj == null) return;
			if (!typeof(IPagerDataSource).IsInstanceOfType(dataSourceObj)) {
				throw new ScriptTagException(String.Format("<Pager> 的 DataSource ({0}) 没有实现 IPagerDataSource 接口", dataSourceObj.GetType().Name));
			}
			dataSource = (IPagerDataSource)dataSourceObj;
			dataSource.PageUrl = Context.HttpContext.Request.Path;
			var id = ClientID;

			var piKey = "pi_" + id;
			PagerInfo pi = new PagerInfo(context.Session, id, dataSource);
			// A PagerInfo left in session by an earlier render with the same id has its
			// CreatedCount added to the new one before the entry is replaced.
			PagerInfo dirtyPi = (PagerInfo)context.Session[piKey];
			if (dirtyPi != null) {
				pi.CreatedCount += dirtyPi.CreatedCount;
			}
			context.Session[piKey] = pi;
		}
		#endregion

		protected override void InitScript() {

			base.InitScript();


			AddScriptProperty("pageSize", pageSize, 10);
			AddScriptProperty("target", target);
			AddScriptProperty("numericButtonCount", this.numericButtonCount, 10);
			AddScriptProperty("showQueryTips", ShowQueryTips, Settings.GridDefaultShowQueryTips);
			// Saving query params requires a source that can report them; a null result is sent as
			// an empty HashObject.
			if (this.saveQueryParams) {
				if (!(this.dataSourceObj is IPagerDataSourceGetQueryParams)) 
					throw new ScriptException(this.dataSourceObj.GetType().Name + " 不支持 PagerSaveQueryParams=true");
				
				var queryParams = ((IPagerDataSourceGetQueryParams)this.dataSourceObj).GetQueryParams();
				var hashQueryparams = queryParams;
				this.AddScriptProperty("queryParams", hashQueryparams ?? new HashObject());
			}
		}
	}
}
