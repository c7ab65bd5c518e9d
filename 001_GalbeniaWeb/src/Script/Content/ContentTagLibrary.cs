/*
 * Fills the Content tag library by registering each tag class with the base TagLibrary when an
 * instance is constructed. The first group is fully qualified into Galbenia.Web.Script.UI and
 * Galbenia.Web.Script.Core; the later Kernel group uses unqualified names. Most calls pass only
 * the type. Four calls pass an explicit tag name too: Page, Label, Run and IMStatus, each mapped
 * to a class whose name ends in Tag.
 */
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// Content 标记库
	/// </summary>
	public class ContentTagLibrary : TagLibrary
	{
		/// <summary>
		/// 初始化一个“Content”的实例
		/// </summary>
		public ContentTagLibrary()
		{
			//-- Core（核心）ContentTags --

			RegisterTag("Page", typeof(Galbenia.Web.Script.UI.PageTag));
			// Full qualification ties these to the UI namespace, whatever same-named types the
			// Content namespace may hold.
			RegisterTag(typeof(Galbenia.Web.Script.UI.Meta));
			RegisterTag(typeof(Galbenia.Web.Script.UI.Image));
			RegisterTag(typeof(Galbenia.Web.Script.UI.Title));
			RegisterTag(typeof(Galbenia.Web.Script.UI.HPanel));
			RegisterTag(typeof(Galbenia.Web.Script.UI.VPanel));
			RegisterTag(typeof(Galbenia.Web.Script.UI.HSpacer));
			RegisterTag(typeof(Galbenia.Web.Script.UI.VSpacer));

			// 标签、按钮、控件等类标记
			RegisterTag("Label", typeof(Galbenia.Web.Script.UI.LabelTag));
			RegisterTag(typeof(Galbenia.Web.Script.UI.Button));
			RegisterTag(typeof(Galbenia.Web.Script.UI.TextEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.PasswordEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.NumberEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.ButtonEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.SelectorEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.DateEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.DateTimeEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.TimeEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.SpinEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.DropDownEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.MemoEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.CheckBox));
			RegisterTag(typeof(Galbenia.Web.Script.UI.RadioButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.CheckBoxList));
			RegisterTag(typeof(Galbenia.Web.Script.UI.RadioButtonList));
			RegisterTag(typeof(Galbenia.Web.Script.UI.FileEdit));
			RegisterTag(typeof(Galbenia.Web.Script.UI.FileUpload));
			RegisterTag(typeof(Galbenia.Web.Script.UI.HiddenField));
			RegisterTag(typeof(Galbenia.Web.Script.UI.ImageButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.ListBox));
			RegisterTag(typeof(Galbenia.Web.Script.UI.ListItem));
			RegisterTag(typeof(Galbenia.Web.Script.UI.OkButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.CancelButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.CloseButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.OkCancelButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.SpeedButton));
			RegisterTag(typeof(Galbenia.Web.Script.UI.Hotkey));

			RegisterTag(typeof(Galbenia.Web.Script.UI.Style));
			RegisterTag(typeof(Galbenia.Web.Script.UI.HtmlPanel));
			RegisterTag(typeof(Galbenia.Web.Script.UI.IFrame));
			RegisterTag(typeof(Galbenia.Web.Script.UI.PageControl));
			RegisterTag(typeof(Galbenia.Web.Script.UI.TabPage));
			RegisterTag(typeof(Galbenia.Web.Script.UI.TreeView));
			RegisterTag(typeof(Galbenia.Web.Script.UI.TreeNode));
			RegisterTag(typeof(Galbenia.Web.Script.UI.VerificationCode));
			RegisterTag(typeof(Galbenia.Web.Script.UI.Chart));
			// RunTag is taken from Galbenia.Web.Script.Core and registered under the explicit name
			// Run.
			RegisterTag("Run", typeof(Galbenia.Web.Script.Core.RunTag));

			//-- Kernel（内核）ContentTags --

			// 网页内容显示
			RegisterTag(typeof(VBlock));
			// Unqualified names resolve first in Galbenia.Web.Script.Content and its enclosing
			// namespaces, then through the using directive for Galbenia.Web.Script.UI.
			RegisterTag(typeof(HBlock));
			RegisterTag(typeof(Block));
			RegisterTag(typeof(Group));
			RegisterTag(typeof(Text));
			RegisterTag(typeof(Memo));

			// 网页面板
			RegisterTag(typeof(Panel));
			RegisterTag(typeof(PanelCaption));
			RegisterTag(typeof(PanelBody));
			RegisterTag(typeof(PanelTabs));
			RegisterTag(typeof(PanelTab));

			// 超链接
			RegisterTag(typeof(Link));
			RegisterTag(typeof(MenuLink));
			RegisterTag(typeof(SetActiveMenuLink));
			RegisterTag(typeof(ImageLink));
			RegisterTag(typeof(LinkButton));
			RegisterTag(typeof(FloatHintLink));
			RegisterTag(typeof(FloatHint));

			RegisterTag(typeof(LinkCommand));
			RegisterTag(typeof(LinkCommandParam));

			// 绑定数据
			RegisterTag(typeof(DataText));
			RegisterTag(typeof(DataNumber));
			RegisterTag(typeof(DataTextEdit));
			RegisterTag(typeof(DataNumberEdit));
			RegisterTag(typeof(DataMemo));
			RegisterTag(typeof(DataLink));
			RegisterTag(typeof(DataImage));
			RegisterTag(typeof(DataFloatHint));
			RegisterTag(typeof(DataDate));
			RegisterTag(typeof(DataBookmark));
			RegisterTag(typeof(DataHidden));
			RegisterTag(typeof(DataNumberHidden));
			RegisterTag(typeof(DataCDATA));

			// 表格
			RegisterTag(typeof(GridView));
			RegisterTag(typeof(Column));
			RegisterTag(typeof(RowNoColumn));
			RegisterTag(typeof(TextColumn));
			RegisterTag(typeof(MemoColumn));
			RegisterTag(typeof(DateColumn));
			RegisterTag(typeof(LinkColumn));
			RegisterTag(typeof(CheckBoxColumn));
			RegisterTag(typeof(RadioButtonColumn));
			RegisterTag(typeof(HiddenColumn));
			RegisterTag(typeof(ExpandableColumn));
			RegisterTag(typeof(CommandColumn));
			RegisterTag(typeof(HExpandCheckBoxColumn));

			// ListView
			RegisterTag(typeof(ListView));
			RegisterTag(typeof(FloatView));
			RegisterTag(typeof(ListTemplate));
			RegisterTag(typeof(InstanceView));
			RegisterTag(typeof(DetailGridView));
			RegisterTag(typeof(DetailListView));

			// 换行和水平线
			RegisterTag(typeof(Br));
			RegisterTag(typeof(HR));

			// 表格	（试验性功能，这些标记并不是预期的，只是随着开发随手做了一下而已）
			RegisterTag(typeof(Table));
			// Table, Tr and Td resolve to the Content classes in Table.cs and Td.cs, where Table
			// declares Tr as its child type and Tr declares Td.
			RegisterTag(typeof(Tr));
			RegisterTag(typeof(Td));

			// 悬浮菜单
			RegisterTag(typeof(HintMenu));
			RegisterTag(typeof(HintMenuItem));

			// 滚动文字
			RegisterTag(typeof(RollBlock));

			// 音乐播放器
			RegisterTag(typeof(MusicPlayer));

			// 悬浮内容块
			RegisterTag(typeof(HintBlock));

			RegisterTag(typeof(ImageSlide));
			RegisterTag(typeof(SilverlightHtmlPaint));
			RegisterTag("IMStatus", typeof(Galbenia.Web.Script.UI.IMStatusTag));
		}
	}
}
