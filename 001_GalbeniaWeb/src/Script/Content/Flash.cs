/*
 * Holds a movie's size, source and flash variables from the constructor and writes them as one
 * self-closing embed tag. Only AllowNetworking can change after construction.
 */
namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// Writes an embedded Flash movie.
    /// </summary>
    public class Flash
    {
        private readonly int width;
        private readonly int height;
        private readonly string src;
        private readonly string flashVars;

        public Flash(int width, int height, string src, string flashVars)
        {
            this.width = width;
            this.height = height;
            this.src = src;
            this.flashVars = flashVars;
        }

        /// <summary>The allowNetworking parameter (all, internal, none).</summary>
        public string AllowNetworking { get; set; }

        /// <summary>
        /// Runs no body and changes no state, so repeated calls give the same output while
        /// AllowNetworking stays the same.
        /// </summary>
        public void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("embed");
            writer.WriteSrcAttribute(src);
            writer.WriteAttribute("type", "application/x-shockwave-flash");
            writer.WriteWidthAttribute(width);
            writer.WriteHeightAttribute(height);
            writer.WriteAttribute("flashvars", flashVars);
            writer.WriteAttribute("allownetworking", AllowNetworking);
            // The transparent window mode is fixed and cannot be set from outside.
            writer.WriteAttribute("wmode", "transparent");
            writer.WriteEndInlineTag();
        }
    }
}
