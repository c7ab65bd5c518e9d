/*
 * Renders a tag in a fixed order: the subclass's opening tag, the class attribute, the style
 * attribute, the body, then the end tag. Width and Height are stored in Style, so they come out in
 * the style attribute.
 */
namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// 简单的 Html 标记
	/// </summary>
	public abstract class SimpleHtmlTag : ContentTag
	{
		protected abstract void DoBeginRender(HtmlTextWriter writer);

		protected override void DoRender(HtmlTextWriter writer)
		{
			// 输出开始标记
			DoBeginRender(writer);

			// 输出属性
			DoRenderAttributes(writer);

			// 输出结束标记
			DoEndRender(writer);
		}

		protected virtual void DoRenderAttributes(HtmlTextWriter writer)
		{
			writer.WriteClassAttribute(CssClass);
		}

		protected virtual void DoEndRender(HtmlTextWriter writer)
		{
			// Style is written here, after the opening step, so changes a subclass makes while
			// opening, such as Table's border-collapse, still appear.
			writer.WriteStyleAttribute(Style.Value);
			InvokeBody(writer);

			// 输出结束标记
			writer.WriteEndTag();
		}

		/// <summary>
		/// 宽度
		/// </summary>
		public string Width
		{
			get { return Style.WidthWithUnit; }
			set { Style.WidthWithUnit = value; }
		}

		/// <summary>
		/// 高度
		/// </summary>
		public string Height
		{
			get { return Style.HeightWithUnit; }
			set { Style.HeightWithUnit = value; }
		}
	}
}
