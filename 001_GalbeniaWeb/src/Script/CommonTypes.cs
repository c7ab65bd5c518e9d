/*
 * Collects cell-merge descriptions for pager grids. Add validates its inputs and creates each
 * CellMergeItem. Data turns the collection into an array of _ScriptCellMergeItem snapshots, which
 * have lowercase public fields and the alignment rendered as a string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Galbenia.Collections;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Script
{
	#region Pager

	public class CellMergeItemCollection : List<CellMergeItem>
	{
		/// <summary>
		/// A negative row index throws ArgumentOutOfRangeException, and a null or empty column name
		/// throws ArgumentNullException. The new item is returned so callers can then set TextAlign
		/// or TextBgColor.
		/// </summary>
		public CellMergeItem Add(int rowIndex, string fromColumn, string toColumn, string displayColumn)
		{
			if (rowIndex < 0) {
				throw new ArgumentOutOfRangeException("rowIndex");
			}

			if (string.IsNullOrEmpty(fromColumn)) {
				throw new ArgumentNullException("fromColumn");
			}

			if (string.IsNullOrEmpty(toColumn)) {
				throw new ArgumentNullException("toColumn");
			}

			if (string.IsNullOrEmpty(displayColumn)) {
				throw new ArgumentNullException("displayColumn");
			}

			CellMergeItem item = new CellMergeItem(rowIndex, fromColumn, toColumn, displayColumn);
			Add(item);
			return item;
		}

		internal object Data
		{
			get
			{
				// Built anew on each read, so later edits to the items do not change an array
				// already returned.
				object[] result = new object[Count];
				for (int i = 0; i < Count; i++) {
					result[i] = new _ScriptCellMergeItem(this[i]);
				}
				return result;
			}
		}

		public sealed class _ScriptCellMergeItem
		{
			public int rowIndex;
			public string fromColumn;
			public string toColumn;
			public string displayColumn;
			public string textAlign;
			public string textBgColor;

			internal _ScriptCellMergeItem(CellMergeItem item)
			{
				rowIndex = item.RowIndex;
				fromColumn = item.FromColumn;
				toColumn = item.ToColumn;
				displayColumn = item.DisplayColumn;
				// HAlign is converted through HtmlTextWriter.HAlignToString; TextBgColor is copied
				// as is and is null when never set.
				textAlign = HtmlTextWriter.HAlignToString(item.TextAlign);
				textBgColor = item.TextBgColor;
			}
		}
	}

	public sealed class CellMergeItem
	{
		private int rowIndex;
		private string fromColumn;
		private string toColumn;
		private string displayColumn;
		private HAlign textAlign;
		private string textBgColor;

		/// <summary>
		/// The constructor is internal, so outside callers get items through
		/// CellMergeItemCollection.Add, where inputs are checked; the property setters do no
		/// validation.
		/// </summary>
		internal CellMergeItem(int rowIndex, string fromColumn, string toColumn, string displayColumn)
		{
			this.rowIndex = rowIndex;
			this.fromColumn = fromColumn;
			this.toColumn = toColumn;
			this.displayColumn = displayColumn;
		}

		public int RowIndex
		{
			get { return rowIndex; }
			set { rowIndex = value; }
		}

		public string FromColumn
		{
			get { return fromColumn; }
			set { fromColumn = value; }
		}

		public string ToColumn
		{
			get { return toColumn; }
			set { toColumn = value; }
		}

		public string DisplayColumn
		{
			get { return displayColumn; }
			set { displayColumn = value; }
		}

		public HAlign TextAlign
		{
			get { return textAlign; }
			set { textAlign = value; }
		}

		public string TextBgColor
		{
			get { return textBgColor; }
			set { textBgColor = value; }
		}
	}
	#endregion
}
