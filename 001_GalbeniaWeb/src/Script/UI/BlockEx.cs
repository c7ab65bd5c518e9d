namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// <c>BlockEx</c> provides a base class for block controls on the client.
    /// </summary>
    public class BlockEx : WebControlEx
    {
        /// <summary>
        /// Write beginning tags.
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            // The base tags are written before the div, so the div wraps only this block's
            // content.
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// Write ending tags.
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer)
        {
            // The style is set before base.EndRender runs. This assumes the base writes the style
            // from that point, so it must not move after the call.
            WriteStyle();

            base.EndRender(writer);
            this.InvokeBody(writer);
            writer.WriteEndTag();
        }

        /// <list>
        /// <item>Position:absolute.</item>
        /// <item>Left:-3000.</item>
        /// <item>Hidden:false.</item>
        /// </list>
        protected virtual void WriteStyle()
        {
            // Style property items.
            this.Style.Position = "absolute";
            // An absolute position at -3000 keeps the block off-screen but laid out until the
            // client script places it.
            this.Style.Left = -3000;
            this.Style.Hidden = false;
        }
    }
}
