namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A push button showing Text; OnClick runs on the client, and so do the actions in its body.
    /// </summary>
    public class Button : WebControl
    {
        private string text;
        private string onClick;

        protected override string GetScriptTypeName()
        {
            return GetType().Name;
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginInput();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute("button");
            writer.WriteValueAttribute(text);
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
            // The body holds the button's actions (Report, ...): they bind to it as their control.
            InvokeBody(writer);
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptEvent("click", onClick);
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }
    }
}
