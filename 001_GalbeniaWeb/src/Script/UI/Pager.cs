/*
 * Extends PagerBase with display options such as the item count, the refresh and goto buttons,
 * show-all and auto focus, and publishes them to the client in InitScript. A pager built for an
 * owner tag shares that tag's context and root and leaves the first-page item list out of its
 * script properties. Otherwise that list is fetched through the show-all aware override.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script.UI {

	public class Pager : PagerBase {
		
		#region fields
		private bool createdByOwner;
		private bool showItemCount = true;
		private bool showRefreshButton = Settings.GridPagerDefaultShowRefreshButton;
		private bool showGotoButton = Settings.GridPagerDefaultShowGotoButton;
		private bool showAll;
		private bool autoFocus = true;
		private bool hasSummary;
		private String summaryLabel;
		private String follow;
		private String onPageIndexChanged;
		#endregion

		public Pager() {
			// The default width is stored in Style, which Width both reads and writes.
			this.Width = 800;
		}
		
		public Pager(ITag owner) : this() {
			this.Context = owner.Context;
			this.Root = owner.Root;
			this.createdByOwner = true;
		}

		#region properties

		/// <summary>
		/// Write-only; the value is read only when InitScript emits hasSummary.
		/// </summary>
		internal bool HasSummary { set { this.hasSummary = value; } }

		public Int32 Width {
			get { return this.Style.Width; }
			set { this.Style.Width = value; }
		}

		public bool ShowItemCount {
			get { return showItemCount; }
			set { showItemCount = value; }
		}

		public bool ShowRefreshButton {
			get { return showRefreshButton; }
			set { showRefreshButton = value; }
		}
		
		public bool ShowGotoButton {
			get { return showGotoButton; }
			set { showGotoButton = value; }
		}
		
		public bool ShowAll {
			get { return showAll; }
			set { showAll = value; }
		}
		
		public bool AutoFocus {
			get { return autoFocus; }
			set { autoFocus = value; }
		}
		
		public String SummaryLabel {
			get { return summaryLabel; }
			set { summaryLabel = value; }
		}
		
		public String Follow {
			get { return follow; }
			set { follow = value; }
		}
		
		public String OnPageIndexChanged {
			get { return onPageIndexChanged; }
			set { onPageIndexChanged = value; }
		}
		#endregion

		public override object GetDataSourceFirstPageItemList(DataOrder defaultDataOrder) {
			InitDataSource();
			if (dataSource == null) return null;

			// Cached data is dropped first, and any default order is set before the fetch so the
			// first page comes back sorted.
			dataSource.InvalidateCache();
			if (defaultDataOrder != null && dataSource is IPagerDataSort) {
				((IPagerDataSort)dataSource).SetOrders(new DataOrder[] { defaultDataOrder });
			}
			Int32 size = PageSize;
			// With showAll, a source that supports it gets size -1, and any other source gets its
			// full count. For example, with PageSize 10 and 57 items the request is GetItemList(0,
			// 57).
			if (showAll) {
				if (dataSource is IPagerDataSourceSupportsShowAll) {
					size = -1;
				}
				else {
					size = GetDataSourceItemCount();
				}
			}
			return dataSource.GetItemList(0, size);
		}

		protected override void InitScript() {
			base.InitScript();

			AddScriptProperty("maxPageSize", MaxPageSize, Settings.GridPagerDefaultMaxPageSize);
			AddScriptProperty("showItemCount", showItemCount, true);
			AddScriptProperty("showRefreshButton", showRefreshButton, Settings.GridPagerDefaultShowRefreshButton);
			AddScriptProperty("showGotoButton", showGotoButton, Settings.GridPagerDefaultShowGotoButton);
			AddScriptProperty("showAll", showAll, false);
			// The item count and the item list need a data source, and resolving it here can throw
			// if the object does not implement IPagerDataSource.
			if (this.DataSource != null) {
				AddScriptProperty("itemCount", GetDataSourceItemCount(), 0);
				if (!createdByOwner) {
					AddScriptProperty("itemList", GetDataSourceFirstPageItemList());
				}
				AddScriptProperty("hasSummary", hasSummary, false);
				AddScriptProperty("hasDataSource", true);
			}
			AddScriptProperty("summaryLabel", summaryLabel);
			AddScriptProperty("follow", follow);
			AddScriptProperty("autoFocus", this.autoFocus, true);
			AddScriptEvent("pageIndexChanged", onPageIndexChanged);
		}
	}
}
