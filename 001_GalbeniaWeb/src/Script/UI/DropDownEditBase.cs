namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An input with a drop-down part on the client.
    /// </summary>
    public abstract class DropDownEditBase : CustomInput
    {
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteValueAttribute(Text);
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
        }

        public int Width
        {
            get { return Style.Width; }
            set { Style.Width = value; }
        }
    }
}
