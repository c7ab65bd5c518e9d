namespace Galbenia.Web.Script
{
    public partial class HtmlTextWriter
    {
        /// <summary>An align attribute given as text; null or empty writes nothing.</summary>
        public void WriteAlignAttribute(string align)
        {
            if (!string.IsNullOrEmpty(align)) WriteAttribute("align", align);
        }

        /// <summary>As WriteEndInlineTag; lineBreak adds a line break after it when indenting.</summary>
        public void WriteEndInlineTag(bool lineBreak)
        {
            WriteEndInlineTag();
            if (lineBreak && Indenting) Write(System.Environment.NewLine);
        }
    }
}
