/*
 * Renders a table whose columns come from its own body. DoRender clears the column list and runs
 * the body so that column tags can call AddColumn, then writes the header row. It then walks
 * GetRows, setting curRow and curRowIndex for each row, so content can read the current row
 * through GetCurRowValue and CurRowIndex.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Html;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A table over DataSource (a DataTable or any list of rows): its column tags register
    /// while the body runs, then a header row and one row per item are written.
    /// </summary>
    [ChildType(typeof(CustomColumn), TypeName = "Column")]
    public class GridView : ContentTag
    {
        private readonly List<CustomColumn> columns = new List<CustomColumn>();
        private object curRow;
        /// <summary>
        /// -1 means no row is being rendered; while DoRender walks the rows, they count from 0.
        /// </summary>
        private int curRowIndex = -1;

        public object DataSource { get; set; }

        public string HeaderCssClass { get; set; }

        public string TextCssClass { get; set; }

        public int CurRowIndex
        {
            get { return curRowIndex; }
        }

        public void AddColumn(CustomColumn column)
        {
            column.SetGridView(this);
            columns.Add(column);
        }

        /// <summary>
        /// Gives the position in registration order, or -1 if the column was not added.
        /// </summary>
        public int VisibleIndexOf(CustomColumn column)
        {
            return columns.IndexOf(column);
        }

        protected override void DoRender(HtmlTextWriter writer)
        {
            // The list is cleared first so a second render does not hold the previous render's
            // columns as well.
            columns.Clear();
            InvokeBody(writer);

            writer.WriteBeginTable();
            writer.WriteTableAttribute();
            writer.WriteClassAttribute(HtmlUtils.JoinCssClass("GridView", CssClass));
            writer.WriteStyleAttribute(Style.Value);
            writer.WriteBeginTr();
            foreach (CustomColumn column in columns)
            {
                column.RenderHeader(writer, HeaderCssClass);
            }
            writer.WriteEndTag();

            curRowIndex = 0;
            foreach (object row in GetRows())
            {
                curRow = row;
                writer.WriteBeginTr();
                foreach (CustomColumn column in columns)
                {
                    // The first-row flag is true only for index 0, the first data row after the
                    // header.
                    column.RenderText(writer, row, curRowIndex == 0, TextCssClass);
                }
                writer.WriteEndTag();
                curRowIndex++;
            }
            // Reset after the last row, so outside rendering GetCurRowValue returns null and
            // CurRowIndex returns -1.
            curRow = null;
            curRowIndex = -1;
            writer.WriteEndTag();
        }

        private IEnumerable GetRows()
        {
            object source = DataSource;
            if (source is IExpression)
            {
                // An expression source is evaluated against the script context at render time.
                source = ((IExpression)source).Evaluate(context);
            }
            if (source is DataTable)
            {
                return ((DataTable)source).Rows;
            }
            // A null or unsupported source gives no rows, so only the header row is written.
            return source as IEnumerable ?? new object[0];
        }

        /// <summary>A field of the current row, read as an expression reads a variable's member.</summary>
        internal object GetCurRowValue(string field)
        {
            return curRow == null ? null : VariableExpression.GetMember(curRow, field);
        }
    }
}
