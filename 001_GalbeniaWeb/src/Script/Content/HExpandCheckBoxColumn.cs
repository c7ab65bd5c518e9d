/*
 * Expands one script tag into several checkbox columns. HExpandCheckBoxColumn never adds itself to
 * the grid: in DoTag it creates one HExpandCheckBoxColumnItem per entry in Items, copies its own
 * layout settings into each and gives each its own data field and caption. Each generated column
 * renders a checkbox per row and, in its header, the caption followed by Modify and Delete link
 * commands.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.Content
{
    public class HExpandColumnItem
    {
        #region Variables
        private string dataField;
        private string caption;
        #endregion

        #region Constructor
        public HExpandColumnItem(string dataField, string caption)
        {
            this.dataField = dataField;
            this.caption = caption;
        }
        #endregion

        #region Property
        public string DataField
        {
            get { return dataField; }
            set { dataField = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        #endregion
    }

    public class HExpandColumnItemCollection : List<HExpandColumnItem>
    {
        #region Method
        /// <summary>
        /// Builds the item, appends it and returns it so the caller can adjust it further.
        /// </summary>
        public HExpandColumnItem Add(string dataField, string caption)
        {
            HExpandColumnItem item = new HExpandColumnItem(dataField, caption);
            Add(item);
            return item;
        }

        #endregion
    }

    public class HExpandCheckBoxColumn : CustomColumn
    {
        #region Variables
        private HExpandColumnItemCollection items;
        #endregion

        #region Method
        public override void DoTag(HtmlTextWriter writer)
        {
            // The tag must sit directly inside a GridView; any other parent, or none, throws.
            if (parent == null || !(parent is GridView))
            {
                throw new ScriptTagException("请把 <HListCheckBoxColumn> 标签放到 <GridView> 标签内");
            }

            gridView = (GridView) parent;

            // With no Items no columns are added, so the tag contributes nothing to the grid.
            if (items != null)
            {
                foreach(HExpandColumnItem itemInfo in items)
                {
                    gridView.AddColumn(CreateColumnItem(gridView, itemInfo));
                }
            }
        }

        /// <summary>
        /// Nothing to render; the generated columns carry all output.
        /// </summary>
        protected override void DoRender(HtmlTextWriter writer)
        {
            //do nothing.
        }

        private CustomColumn CreateColumnItem(GridView gridView,HExpandColumnItem item)
        {
            CustomColumn colItem = CreateControl<HExpandCheckBoxColumnItem>();
            // Parents the item to the grid rather than to this tag.
            colItem.Parent = gridView;
            // AssignTo also copies this column's DataField and Caption, so the item's own values
            // must be set afterwards to take effect.
            AssignTo(colItem);
            colItem.DataField = item.DataField;
            colItem.Caption = item.Caption;
            return colItem;
        }
        #endregion

        #region Property
        public HExpandColumnItemCollection Items
        {
            get { return items; }
            set { items = value; }
        }
        #endregion

        #region 内部类
        internal class HExpandCheckBoxColumnItem : CheckBoxColumn
        {
            #region Methods
            protected override void DoRenderHeaderContent(HtmlTextWriter writer)  
            {
                base.DoRenderHeaderContent(writer);
                writer.WriteText("&nbsp;");
                writer.WriteBeginSpan();
                writer.WriteVisibleAttribute(true);

                // Each command is a fresh LinkCommand rendered straight into the header span.
                RenderColumnCommand(writer, "Modify", "~/images/icons/colEdit.gif", "修改");
                RenderColumnCommand(writer, "Delete", "~/images/icons/colDel.gif", "删除");
                writer.WriteEndTag();
            }
            private void RenderColumnCommand(HtmlTextWriter writer, string command, string iconSrc, string iconHint)
            {
                LinkCommand linkCommand = CreateControl<LinkCommand>();
                linkCommand.Command = command;
                linkCommand.IconSrc = iconSrc;
                linkCommand.IconHint = iconHint;
                linkCommand.RenderTag(writer);
            }
            #endregion
        }
        #endregion
    }
}
