/*
 * Registers the UI tag types this library provides: Page and ListItem, the drop-down edits and
 * columns, pagers, blocks, the report action tags and the web service tag.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The "Galbenia.UI" tag library: the UI tags that ContentTagLibrary doesn't register.
    /// </summary>
    public class UITagLibrary : TagLibrary
    {
        public UITagLibrary()
        {
            // Page is the only entry given an explicit tag name, which differs from its class name
            // PageTag.
            RegisterTag("Page", typeof(PageTag));
            RegisterTag(typeof(ListItem));
            RegisterTag(typeof(DropDownEdit));
            RegisterTag(typeof(ImageDropDownEdit));
            RegisterTag(typeof(ColorDropDownEdit));
            RegisterTag(typeof(DropDownColumn));
            RegisterTag(typeof(DropDownCheckColumn));
            RegisterTag(typeof(ImageDropDownColumn));
            RegisterTag(typeof(ColorDropDownColumn));
            RegisterTag(typeof(SearchEditColumn));
            RegisterTag(typeof(Pager));
            RegisterTag(typeof(ListPager));
            RegisterTag(typeof(ProgressBar));
            RegisterTag(typeof(ECharts));
            RegisterTag(typeof(ImageCropper));
            RegisterTag(typeof(MediaPlayer));
            RegisterTag(typeof(PopupBlock));
            RegisterTag(typeof(InnerBlock));
            RegisterTag(typeof(BlockEx));
            RegisterTag(typeof(DataCheckBox));
            RegisterTag(typeof(DataIndex));
            // The report tags are classes from the Actions namespace, so they are named with their
            // full namespace.
            RegisterTag(typeof(Galbenia.Web.Script.Actions.Report));
            RegisterTag(typeof(Galbenia.Web.Script.Actions.MasterFields));
            RegisterTag(typeof(Galbenia.Web.Script.Actions.DetailFields));
            RegisterTag(typeof(Galbenia.Web.Script.Actions.ReportField));
            RegisterTag(typeof(WebServiceTag));
        }
    }
}
