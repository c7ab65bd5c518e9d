/*
 * Base class for grid columns declared as script tags. DoTag finds the enclosing GridView and
 * registers the column with it; the grid then calls RenderHeader for the header cell and
 * RenderText for each row's cell, which hands the cell content to Render. Alignment falls back to
 * overridable defaults until HeaderAlign or TextAlign is assigned, and an OnServerRendering
 * handler can change a cell's CSS class row by row. AssignTo copies layout settings into columns
 * built from this one.
 */
using System.Data.Common;
using Galbenia.Web.Html;


namespace Galbenia.Web.Script.Content
{
    public abstract class CustomColumn : ContentTag
    {
        public delegate void ColumnRenderingEventHandler(object sender, ColumnRenderingEventArgs e);

        /// <summary>
        /// Set by DoTag, the internal constructor or SetGridView; RenderText and VisibleIndex read
        /// it, so one of these must run first.
        /// </summary>
        protected GridView gridView;
        private string caption;
        private string width;
        private HAlign headerAlign;
        private HAlign textAlign;
        private VAlign textVAlign = VAlign.Middle;
        private bool noWrap;
        /// <summary>
        /// -1 means not yet looked up; the first non-negative result from the grid is cached and
        /// never recomputed.
        /// </summary>
        private int visibleIndex = -1;
        private string name;
        /// <summary>
        /// These flags tell an explicit assignment apart from the enum's default value, which would
        /// otherwise look the same.
        /// </summary>
        private bool headerAlignSetted;
        private bool textAlignSetted;
        private string hintMenu;

        protected CustomColumn()
        {
        }

        internal CustomColumn(GridView gridView)
        {
            this.gridView = gridView;
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            gridView = this.GetParent<GridView>();
            gridView.AddColumn(this);
        }

        #region Html

        internal void RenderHeader(HtmlTextWriter writer, string headerCssClass)
        {
            writer.WriteBeginTd();
            // Falls back to GridViewHeader when the grid passes no header class.
            writer.WriteClassAttribute(string.IsNullOrEmpty(headerCssClass) ?
                                           "GridViewHeader" : headerCssClass);
            writer.WriteWidthAttribute(width);
            writer.WriteAlignAttribute(GetHeaderAlign());
            DoRenderHeaderContent(writer);
            writer.WriteEndInlineTag();
        }

        protected virtual void DoRenderHeaderContent(HtmlTextWriter writer)
        {
            // A null or empty caption writes &nbsp; instead, so the header cell always gets
            // content here.
            writer.WriteText(string.IsNullOrEmpty(caption) ? "&nbsp;" : caption);
        }

        /// <summary>
        /// Key object under which OnServerRendering handlers are kept in ServerEvents.
        /// </summary>
        private static readonly object EventColumnRendering = new object();

        public event ColumnRenderingEventHandler OnServerRendering
        {
            add
            {
                ServerEvents.AddHandler(EventColumnRendering, value);
            }
            remove
            {
                ServerEvents.RemoveHandler(EventColumnRendering, value);
            }
        }

        internal void RenderText(HtmlTextWriter writer, object rowData, bool renderWidth,
                                 string textCssClass)
        {
            writer.WriteBeginTd();
            // The grid's row class and the column's own CssClass are merged into one value before
            // any handler sees it.
            string cssValue = HtmlUtils.JoinCssClass(textCssClass, CssClass);

            // Handlers get the row data, the grid's current row index and the merged class, and
            // whatever TextCssClass they leave is written instead, letting a handler restyle
            // single rows.
            if (HasServerEvents())
            {
                ColumnRenderingEventHandler renderingDelegate =
                    ServerEvents[EventColumnRendering] as ColumnRenderingEventHandler;
                if (renderingDelegate != null)
                {
                    ColumnRenderingEventArgs e = new ColumnRenderingEventArgs(
                        rowData, gridView.CurRowIndex, cssValue
                        );
                    renderingDelegate(this, e);
                    cssValue = e.TextCssClass;
                }
            }

            writer.WriteClassAttribute(cssValue);
            // Width is written only when the caller asks for it.
            if(renderWidth)
            {
                writer.WriteWidthAttribute(Width);
            }
            writer.WriteAlignAttribute(GetTextAlign());
            writer.WriteVAlignAttribute(textVAlign);
            if (noWrap)
            {
                writer.WriteAttribute("nowrap", noWrap);
            }
            Render(writer);
            writer.WriteEndTag();
        }
        #endregion

        /// <summary>
        /// Example: with HeaderAlign never assigned this returns center from GetDefaultHeaderAlign;
        /// once HeaderAlign is set, the enum is turned into text by HAlignToString.
        /// </summary>
        protected virtual string GetHeaderAlign()
        {
            if (!headerAlignSetted)
            {
                return GetDefaultHeaderAlign();
            }

            return HtmlTextWriter.HAlignToString(headerAlign);
        }

        protected string GetTextAlign()
        {
            if (!textAlignSetted)
            {
                return GetDefaultTextAlign();
            }
            return HtmlTextWriter.HAlignToString(textAlign);
        }

        protected virtual string GetDefaultHeaderAlign()
        {
            return "center";
        }

        /// <summary>
        /// No default text alignment here; subclasses such as CheckBoxColumn return center.
        /// </summary>
        protected virtual string GetDefaultTextAlign()
        {
            return null;
        }

        #region Property

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string Width
        {
            get { return width; }
            set { width = value; }
        }

        public HAlign HeaderAlign
        {
            get { return headerAlign; }
            set
            {
                headerAlign = value;
                headerAlignSetted = true;
            }
        }

        public HAlign TextAlign
        {
            get { return textAlign; }
            set
            {
                textAlign = value;
                textAlignSetted = true;
            }
        }

        public VAlign TextVAlign
        {
            get { return textVAlign; }
            set { textVAlign = value; }
        }

        public bool NoWrap
        {
            get { return noWrap; }
            set { noWrap = value; }
        }

        internal void SetGridView(GridView gridView)
        {
            this.gridView = gridView;
        }

        internal int VisibleIndex
        {
            get
            {
                if (visibleIndex < 0)
                {
                    visibleIndex = gridView.VisibleIndexOf(this);
                }
                return visibleIndex;
            }
        }

        /// <summary>
        /// Falls back to DataField when no name is set, so an unnamed column is identified by its
        /// field.
        /// </summary>
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                return DataField;
            }
            set
            {
                name = value;
            }
        }

        public string HintMenu
        {
            get
            {
                return hintMenu;
            }
            set
            {
                hintMenu = value;
            }
        }
        #endregion

        /// <summary>
        /// Alignments are copied only when set explicitly, so otherwise the target keeps its own
        /// defaults; Name, NoWrap, HintMenu and CssClass are not copied.
        /// </summary>
        internal void AssignTo(CustomColumn column)
        {
            column.DataField = DataField;
            column.Caption = Caption;
            column.Width = Width;
            if (headerAlignSetted)
            {
                column.HeaderAlign = HeaderAlign;
            }
            if (textAlignSetted)
            {
                column.TextAlign = TextAlign;
            }
            column.TextVAlign = TextVAlign;
        }
    }
}
