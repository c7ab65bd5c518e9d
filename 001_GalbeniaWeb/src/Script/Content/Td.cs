/*
 * Defines the row and cell tags. Tr opens a table row; Td opens a cell and, after the class
 * attribute, writes alignment and column-span attributes.
 */
using System;

namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// Row 标记
	/// </summary>
	[ChildType(typeof(Td), TypeName = "Td")]
	public class Tr : Content.SimpleHtmlTag
	{
		protected override void DoBeginRender(HtmlTextWriter writer)
		{
			Table table = GetParent<Table>();
			writer.WriteBeginTr();
		}
	}

	/// <summary>
	/// Cell 标记
	/// </summary>
	[ChildType(new Type[] { }, TypeName = "Control")]
	public class Td : Content.SimpleHtmlTag
	{
		protected override void DoBeginRender(HtmlTextWriter writer)
		{
			Tr tr = GetParent<Tr>();
			writer.WriteBeginTd();
		}

		protected override void DoRenderAttributes(HtmlTextWriter writer)
		{
			base.DoRenderAttributes (writer);
			writer.WriteAlignAttribute(hAlign);
			writer.WriteVAlignAttribute(vAlign);
			// The default span of 0, or any negative value, leaves colspan out; ColSpan 2 writes
			// colspan with the value 2.
			if (colSpan > 0)
			{
				writer.WriteAttribute("colspan", colSpan);
			}
		}

		private HAlign hAlign;
		
		public HAlign HAlign
		{
			get { return hAlign; }
			set { hAlign = value; }
		}

		// Cells default to middle vertical alignment, while hAlign keeps its enum default.
		private VAlign vAlign = VAlign.Middle;

		public VAlign VAlign
		{
			get { return vAlign; }
			set { vAlign = value; }
		}

		private int colSpan;

		public int ColSpan
		{
			get { return colSpan; }
			set { colSpan = value; }
		}
	}
}
