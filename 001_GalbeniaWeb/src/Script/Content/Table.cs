/*
 * Opens an HTML table and sets border-collapse to collapse on Style, which SimpleHtmlTag writes
 * later.
 */
namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// Table 标记
	/// </summary>
	[ChildType(typeof(Tr), TypeName = "Tr")]
	public class Table : SimpleHtmlTag
	{
		protected override void DoBeginRender(HtmlTextWriter writer)
		{
			writer.WriteBeginTable();
			writer.WriteTableAttribute();
			Style["border-collapse"] = "collapse";
		}
	}
}
