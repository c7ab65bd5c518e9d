using System;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// Lets a handler change a grid cell's CSS class for one row.
    /// </summary>
    public class ColumnRenderingEventArgs : EventArgs
    {
        public ColumnRenderingEventArgs(object rowData, int rowIndex, string textCssClass)
        {
            RowData = rowData;
            RowIndex = rowIndex;
            TextCssClass = textCssClass;
        }

        public object RowData { get; private set; }

        public int RowIndex { get; private set; }

        public string TextCssClass { get; set; }
    }
}
