namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A control rendered as a &lt;div&gt; around its body, with a client object of its class name.
    /// </summary>
    public abstract class BlockControl : WebControl
    {
        protected override string GetScriptTypeName()
        {
            return GetType().Name;
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
