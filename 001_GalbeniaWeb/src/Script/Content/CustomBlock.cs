/*
 * Renders a div around its body in two steps: BeginRender opens the div after the base's work, and
 * EndRender runs the body, adds the optional clearing div and closes the div.
 */
namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A &lt;div&gt; block around its body; ForceClear ends it with a clearing div so floated
    /// children stay inside.
    /// </summary>
    [ChildType(TypeName = "Control")]
    public abstract class CustomBlock : ContentControl
    {
        public bool ForceClear { get; set; }

        /// <summary>
        /// The CSS class is the runtime type name, so a Panel gives "Panel" and an HBlock gives
        /// "HBlock".
        /// </summary>
        protected override string GetCssClass()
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
            if (ForceClear)
            {
                writer.WriteBeginDiv();
                writer.WriteStyleAttribute("clear:both");
                writer.WriteEndTag();
            }
            writer.WriteEndTag();
        }

        /// <summary>
        /// Width and Height read and write Style, each value together with its unit.
        /// </summary>
        public string Width
        {
            get { return Style.WidthWithUnit; }
            set { Style.WidthWithUnit = value; }
        }

        public string Height
        {
            get { return Style.HeightWithUnit; }
            set { Style.HeightWithUnit = value; }
        }
    }
}
