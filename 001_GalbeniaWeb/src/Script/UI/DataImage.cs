/*
 * Renders a data image as an img tag, optionally wrapped in a div whose text-align follows HAlign.
 * Its source comes from Url, else Src, else a blank skin image.
 */
using System;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    public class DataImage : CustomControl
    {
        private string _url;
		private string _src;
		private HAlign _hAlign;

        protected override string GetScriptTypeName()  
        {   
            return "DataImage";
        }

        protected override void BeginRender( HtmlTextWriter writer )
        {
            // The div is written for any alignment other than Left; EndRender repeats the same
            // test to close it, so HAlign must not change between the two calls.
            bool needWriteDiv = HAlign != HAlign.Left;
            if ( needWriteDiv )
            {
                writer.WriteBeginDiv();
                writer.WriteStyleAttribute("text-align:" + HtmlTextWriter.HAlignToString(HAlign, true));
            }

            Style.Margin="auto";
            writer.WriteBeginImg();
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            base.EndRender( writer );

            string url;
            string http = "http";
            // Values starting with "http" in any letter case, which includes "https", are written
            // unchanged; anything else, such as "images/a.png", is resolved with
            // Page.GetWebResourceUrl. Url wins when both Url and Src are set.
            if (!string.IsNullOrEmpty(_url))
            {
                if (_url.ToLower().StartsWith(http))
                    url = _url;
                else
                    url = Page.GetWebResourceUrl(_url);

                writer.WriteSrcAttribute( url );
            }
            else if ( !string.IsNullOrEmpty( _src ) )
            {
                if (_src.ToLower().StartsWith(http))
                    url = _src;
                else
                    url = Page.GetWebResourceUrl(_src);

                writer.WriteSrcAttribute(url);
            }
            else
            {
                // With neither set, src points at the framework's blank skin image so the tag
                // still has a source.
                writer.WriteSrcAttribute( Page.GetGalbeniaWebResourceUrl( "skins/blank.gif" ) );
            }
            writer.WriteEndTag();

            if ( HAlign != HAlign.Left )
            {
                writer.WriteEndTag();
            }
        }

        public string Url { get { return _url; } set { _url = value; } }
		public string Src { get { return _src; } set { _src = value; } }
		public HAlign HAlign { get { return _hAlign; } set { _hAlign = value; } }
        public int Width { get { return Style.Width; } set { Style.Width = value; } }
        public int Height { get { return Style.Height; } set { Style.Height = value; } }
    }
}
