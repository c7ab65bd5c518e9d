using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A visible control. DoTag runs BeginRender (a subclass writes its start tag), Render (id
    /// and class), EndRender (style, title, accesskey; a subclass then writes its body and end
    /// tag), then registers the init script.
    /// </summary>
    public abstract class WebControl : Control
    {
        protected bool supportsLayout = true;
        private string hint;
        private string accessKey;

        public override void DoTag(HtmlTextWriter writer)
        {
            RegisterID();
            BeginRender(writer);
            Render(writer);
            EndRender(writer);
            if (HasClientObject)
            {
                RegisterInitScript(writer);
            }
        }

        protected virtual void BeginRender(HtmlTextWriter writer)
        {
        }

        protected virtual void Render(HtmlTextWriter writer)
        {
            writer.WriteIdAttribute(ClientID);
            writer.WriteClassAttribute(HtmlUtils.JoinCssClass(GetCssClass(), CssClass));
        }

        protected virtual void EndRender(HtmlTextWriter writer)
        {
            writer.WriteStyleAttribute(Style.Value);
            writer.WriteTitleAttribute(hint);
            if (!string.IsNullOrEmpty(accessKey))
            {
                writer.WriteAttribute("accesskey", accessKey);
            }
        }

        protected virtual string GetCssClass()
        {
            return null;
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("supportsLayout", supportsLayout, true);
        }

        /// <summary>Tooltip text.</summary>
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }

        public string AccessKey
        {
            get { return accessKey; }
            set { accessKey = value; }
        }
    }
}
