/*
 * Builds HTML by appending to a caller-supplied StringBuilder, keeping open element names on a
 * stack so WriteEndTag needs no name. WriteBeginTag leaves the start tag unfinished so that
 * WriteAttribute can add to it. The next write of text, a tag or an end tag first calls
 * CloseStartTag to append the '>'. With indenting on, each begun tag, and each end tag that
 * follows markup, starts a new line indented two spaces per open tag. The WriteBeginX and
 * WriteXAttribute helpers are thin wrappers over these primitives, and most skip empty values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Writes the page's HTML into a StringBuilder. A begun tag stays open for attributes until
    /// content or another tag is written; WriteEndTag closes the innermost open tag.
    /// </summary>
    public partial class HtmlTextWriter
    {
        private readonly StringBuilder builder;
        private readonly bool indenting;
        /// <summary>
        /// Names of elements begun but not yet ended, innermost on top; the count also sets the
        /// indent width. Each WriteEndTag or WriteEndInlineTag pops one, so ending with no open
        /// element throws from Stack.Pop.
        /// </summary>
        private readonly Stack<string> tags = new Stack<string>();
        /// <summary>
        /// True between WriteBeginTag and the next output; while it is true, the builder ends
        /// inside a start tag that still lacks its '&gt;'.
        /// </summary>
        private bool tagOpen;
        /// <summary>
        /// Elements that take no end tag; WriteEndTag gives them only the finishing '&gt;' when
        /// nothing was written inside them.
        /// </summary>
        private static readonly string[] VoidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source" };

        public HtmlTextWriter(StringBuilder builder, bool indenting)
        {
            this.builder = builder;
            this.indenting = indenting;
        }

        public bool Indenting
        {
            get { return indenting; }
        }

        /// <summary>Whether the body text of a tag is written indented (same as Indenting).</summary>
        public bool Indent
        {
            get { return indenting; }
        }

        public string PageId { get; set; }

        public string Buffer
        {
            get
            {
                // Reading the buffer finishes a pending start tag, so after a read, WriteAttribute
                // throws until another tag is begun.
                CloseStartTag();
                return builder.ToString();
            }
        }

        public override string ToString()
        {
            return Buffer;
        }

        private void CloseStartTag()
        {
            if (tagOpen)
            {
                builder.Append('>');
                tagOpen = false;
            }
        }

        private void NewLine()
        {
            if (indenting)
            {
                builder.AppendLine();
                // The indent is taken before the new tag is pushed: a div begun inside html and
                // body starts a new line after four spaces.
                builder.Append(' ', tags.Count * 2);
            }
        }

        /// <summary>Writes text as it is (markup included).</summary>
        public void Write(string text)
        {
            CloseStartTag();
            builder.Append(text);
        }

        /// <summary>Writes text as it is; the callers pass markup and entities such as &amp;nbsp;.</summary>
        public void WriteText(string text)
        {
            CloseStartTag();
            builder.Append(text);
        }

        public void WriteBeginTag(string name)
        {
            CloseStartTag();
            // NewLine comes after CloseStartTag so the break follows the parent's '>' instead of
            // splitting its start tag.
            NewLine();
            builder.Append('<').Append(name);
            tags.Push(name);
            tagOpen = true;
        }

        public void WriteEndTag()
        {
            string name = tags.Pop();
            // A void element with nothing written since it began ends there. Beginning img, adding
            // src "a.png" and ending gives <img src="a.png"> with no end tag.
            if (tagOpen && Array.IndexOf(VoidElements, name.ToLowerInvariant()) >= 0)
            {
                CloseStartTag();
                return;
            }
            CloseStartTag();
            // The end tag gets its own line only when the content ended with markup; after text it
            // stays inline, so <b>x</b> keeps one line. An empty element also breaks, because
            // CloseStartTag has just written '>'.
            if (indenting && builder.Length > 0 && builder[builder.Length - 1] == '>')
            {
                NewLine();
            }
            builder.Append("</").Append(name).Append('>');
        }

        /// <summary>Closes the innermost tag as an empty element (&lt;tag /&gt;).</summary>
        public void WriteEndInlineTag()
        {
            string name = tags.Pop();
            // While the start tag is still open the element is self-closed; once content has been
            // written, it needs a real end tag.
            if (tagOpen)
            {
                builder.Append(" />");
                tagOpen = false;
            }
            else
            {
                builder.Append("</").Append(name).Append('>');
            }
        }

        /// <summary>As WriteEndInlineTag; lineBreak adds a line break after it when indenting.</summary>
        public void WriteEndInlineTag(bool lineBreak)
        {
            WriteEndInlineTag();
            // Write appends a bare newline, and the next line is not indented.
            if (lineBreak && Indenting) Write(Environment.NewLine);
        }

        /// <summary>An attribute may only follow WriteBeginTag; a null value writes nothing.</summary>
        public void WriteAttribute(string name, object value)
        {
            if (!tagOpen)
            {
                throw new InvalidOperationException("属性“" + name + "”必须紧跟在标签开始之后");
            }
            if (value == null)
            {
                return;
            }
            // Booleans are written lower-case ("true", not the "True" of Convert.ToString).
            // Numbers use the invariant culture, so 1.5 stays "1.5". The text is attribute-encoded
            // before it is quoted.
            string text = value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
            builder.Append(' ').Append(name).Append("=\"").Append(HttpUtility.HtmlAttributeEncode(text)).Append('"');
        }

        public void WriteBeginHtml()
        {
            CloseStartTag();
            // The doctype is written before html's NewLine, so when indenting, an html begun with
            // no other tag open starts on the next line at column zero.
            builder.Append("<!DOCTYPE html>");
            WriteBeginTag("html");
        }

        public void WriteEndHtml()
        {
            // Closes every element still open, innermost first, so a page need not end each begin
            // itself.
            while (tags.Count > 0)
            {
                WriteEndTag();
            }
        }

        /// <summary>
        /// Plain wrappers: each begins the named tag and leaves it open for attributes.
        /// </summary>
        public void WriteBeginHead() { WriteBeginTag("head"); }
        public void WriteBeginBody() { WriteBeginTag("body"); }
        public void WriteBeginDiv() { WriteBeginTag("div"); }
        public void WriteBeginSpan() { WriteBeginTag("span"); }
        public void WriteBeginA() { WriteBeginTag("a"); }
        public void WriteBeginImg() { WriteBeginTag("img"); }
        public void WriteBeginInput() { WriteBeginTag("input"); }
        public void WriteBeginTr() { WriteBeginTag("tr"); }
        public void WriteBeginTd() { WriteBeginTag("td"); }
        public void WriteBeginTable() { WriteBeginTag("table"); }

        public void WriteBeginStyle()
        {
            WriteBeginTag("style");
            WriteAttribute("type", "text/css");
        }

        public void WriteBeginScript()
        {
            WriteBeginTag("script");
            WriteAttribute("type", "text/javascript");
        }

        public void WriteTitle(string title)
        {
            WriteBeginTag("title");
            // The title is encoded here because WriteText writes its text as is.
            WriteText(HttpUtility.HtmlEncode(title));
            WriteEndTag();
        }

        public void WriteContentType(string charset)
        {
            WriteBeginTag("meta");
            WriteAttribute("http-equiv", "Content-Type");
            WriteAttribute("content", "text/html; charset=" + charset);
            // meta is still open, so the inline end gives <meta ... />.
            WriteEndInlineTag();
        }

        public void WriteCssLink(string url)
        {
            WriteBeginTag("link");
            WriteAttribute("rel", "stylesheet");
            WriteAttribute("type", "text/css");
            WriteAttribute("href", url);
            WriteEndInlineTag();
        }

        public void WriteScriptInclude(string src)
        {
            WriteBeginScript();
            WriteAttribute("src", src);
            // script is not in VoidElements, so WriteEndTag writes the full <script ...></script>
            // pair.
            WriteEndTag();
        }

        public void WriteLabel(string text, string forId, string accessKey, bool visible, string color)
        {
            WriteBeginTag("label");
            // A null forId writes nothing, leaving a label without for.
            WriteAttribute("for", forId);
            if (!string.IsNullOrEmpty(accessKey))
            {
                WriteAttribute("accesskey", accessKey);
            }
            WriteVisibleAttribute(visible);
            if (!string.IsNullOrEmpty(color))
            {
                WriteStyleAttribute("color:" + color);
            }
            // The label text is written unencoded; callers pass text that is ready for markup.
            WriteText(text);
            WriteEndTag();
        }

        public void WriteIdAttribute(string id)
        {
            // Id, class, style and title skip both null and empty values.
            if (!string.IsNullOrEmpty(id)) WriteAttribute("id", id);
        }

        public void WriteClassAttribute(string cssClass)
        {
            if (!string.IsNullOrEmpty(cssClass)) WriteAttribute("class", cssClass);
        }

        public void WriteStyleAttribute(string style)
        {
            if (!string.IsNullOrEmpty(style)) WriteAttribute("style", style);
        }

        public void WriteTitleAttribute(string title)
        {
            if (!string.IsNullOrEmpty(title)) WriteAttribute("title", title);
        }

        /// <summary>
        /// These skip only null; an empty string still writes the attribute, as src="".
        /// </summary>
        public void WriteSrcAttribute(string src) { WriteAttribute("src", src); }
        public void WriteHrefAttribute(string href) { WriteAttribute("href", href); }
        public void WriteTypeAttribute(string type) { WriteAttribute("type", type); }
        public void WriteValueAttribute(string value) { WriteAttribute("value", value); }

        /// <summary>A width or height of 0 or an empty string writes nothing, except the explicit text "0".</summary>
        public void WriteWidthAttribute(object width) { WriteLengthAttribute("width", width); }
        public void WriteHeightAttribute(object height) { WriteLengthAttribute("height", height); }

        private void WriteLengthAttribute(string name, object value)
        {
            // Only a boxed int zero is skipped; a string "0" or a double 0 both give the text "0"
            // and are written.
            if (value == null || (value is int && (int)value == 0)) return;
            string text = value.ToString();
            if (text.Length > 0) WriteAttribute(name, text);
        }

        public void WriteCheckedAttribute(bool isChecked)
        {
            // Checked and disabled are written only when they apply, with the attribute name
            // repeated as the value.
            if (isChecked) WriteAttribute("checked", "checked");
        }

        public void WriteEnabledAttribute(bool enabled)
        {
            if (!enabled) WriteAttribute("disabled", "disabled");
        }

        public void WriteVisibleAttribute(bool visible)
        {
            // A hidden element gets the inline style display:none; a visible one gets no style
            // from this call.
            if (!visible) WriteAttribute("style", "display:none");
        }

        public void WriteTableAttribute()
        {
            // Zero cell spacing, cell padding and border.
            WriteAttribute("cellspacing", "0");
            WriteAttribute("cellpadding", "0");
            WriteAttribute("border", "0");
        }

        public void WriteAlignAttribute(HAlign align)
        {
            string text = HAlignToString(align);
            if (text != null) WriteAttribute("align", text);
        }

        /// <summary>An align attribute given as text; null or empty writes nothing.</summary>
        public void WriteAlignAttribute(string align)
        {
            if (!string.IsNullOrEmpty(align)) WriteAttribute("align", align);
        }

        public void WriteVAlignAttribute(VAlign align)
        {
            // Default writes nothing; any other member writes its lower-cased name.
            if (align != VAlign.Default) WriteAttribute("valign", align.ToString().ToLowerInvariant());
        }

        public static string HAlignToString(HAlign align)
        {
            return HAlignToString(align, false);
        }

        /// <summary>Default gives null, or "left" when a value is required (CSS text-align).</summary>
        public static string HAlignToString(HAlign align, bool required)
        {
            if (align == HAlign.Default)
            {
                return required ? "left" : null;
            }
            // Other members give their lower-cased names: Center gives "center".
            return align.ToString().ToLowerInvariant();
        }
    }
}
