namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A column of a client grid: it writes no markup, only its client object.
    /// </summary>
    public class Column : WebControl
    {
        private int width;
        private DataFilterType filterType;

        public override void DoTag(HtmlTextWriter writer)
        {
            RegisterID();
            // The body (ListItem children of a drop-down column) registers with the column.
            InvokeBody(writer);
            if (HasClientObject)
            {
                RegisterInitScript(writer);
            }
        }

        protected override string GetScriptTypeName()
        {
            return "Column";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("width", width, 0);
            AddScriptProperty("filterType", filterType, default(DataFilterType));
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public DataFilterType FilterType
        {
            get { return filterType; }
            set { filterType = value; }
        }
    }
}
