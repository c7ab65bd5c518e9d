using System.ComponentModel;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A content tag: it writes plain HTML (no client object). Inside a GridView, its data comes
    /// from the grid's current row.
    /// </summary>
    public abstract class ContentTag : Tag
    {
        private string cssClass;
        private string dataField;
        private readonly CssStyleCollection style = new CssStyleCollection();
        private EventHandlerList serverEvents;

        public override void DoTag(HtmlTextWriter writer)
        {
            Render(writer);
        }

        public void Render(HtmlTextWriter writer)
        {
            DoRender(writer);
        }

        protected abstract void DoRender(HtmlTextWriter writer);

        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        public CssStyleCollection Style
        {
            get { return style; }
        }

        public string DataField
        {
            get { return dataField; }
            set { dataField = value; }
        }

        protected EventHandlerList ServerEvents
        {
            get
            {
                if (serverEvents == null) serverEvents = new EventHandlerList();
                return serverEvents;
            }
        }

        protected bool HasServerEvents()
        {
            return serverEvents != null;
        }

        protected object GetRowDataValue()
        {
            return GetRowDataValue(dataField);
        }

        /// <summary>
        /// The field of the enclosing GridView's current row; outside a grid, the script variable
        /// of that name.
        /// </summary>
        protected object GetRowDataValue(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                throw new MissingAttributeException("DataField");
            }
            GridView grid = GetParent<GridView>();
            if (grid != null)
            {
                return grid.GetCurRowValue(field);
            }
            return context[field];
        }
    }
}
