/*
 * Grid column whose client script type is SearchEditColumn. During script setup it passes the
 * target grid name, the interval, a web method name, and the search and selected event handlers to
 * the client.
 */
namespace Galbenia.Web.Script.UI
{
	public class SearchEditColumn: Column
	{
		string onSearch;
		string onSelected;
		string grid;
		string webMethodName;
		
		protected override string GetScriptTypeName()
		{
			return "SearchEditColumn";
		}
		
		protected override void InitScript()
		{
			base.InitScript ();
			AddScriptProperty("targetGrid", grid);
			AddScriptProperty("interval", interval);
			AddScriptProperty("webMethodName", webMethodName);
			AddScriptEvent("search", onSearch);
			AddScriptEvent("selected", onSelected);
		}
		
		public string Grid
		{
			get { return grid; }
			set { grid = value; }
		}
		
		public string OnSearch
		{
			get { return onSearch; }
			set { onSearch = value; }
		}
		
		public string OnSelected
		{
			get { return onSelected; }
			set { onSelected = value; }
		}
		
		public string WebMethodName
		{
			get { return webMethodName; }
			set { webMethodName = value; }
		}
		
		public int Interval
		{
			get { return interval; }
			set { interval = value; }
		}
		
		/// <summary>
		/// Starts at 500 unless Interval is set before script setup reads it.
		/// </summary>
		int interval = 500;
	}
}
