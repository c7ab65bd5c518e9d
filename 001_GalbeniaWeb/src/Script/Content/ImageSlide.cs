/*
 * Renders an image slideshow as an embedded Flash movie. DoRender checks the Pics and Links
 * attributes, splits each comma-separated list into URLs converted through the render context, and
 * requires equal counts so each picture has one link. The lists are joined with '|' into one
 * flashVars query string with size, timing and fixed caption and colour settings, and a Flash
 * control writes the markup.
 */
using System;
using Galbenia.Web;
using System.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Html;
using System.Linq;

namespace Galbenia.Web.Script.Content
{
    public class ImageSlide : ContentTag
    {
        private int width = 402;
        private int height = 206;
        private string pics;
        private string links;
        private int stopTime = 4000;
        private string allowNetworking = "all";

        protected override void DoRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(pics))
                throw new MissingAttributeException("Pics");
            Image.CheckImageSrc(pics);
            if (string.IsNullOrEmpty(links))
                throw new MissingAttributeException("Links");
            string[] picsItems = Split(pics);
            string[] link = Split(links);
            // Example: Pics "a.jpg,b.jpg" with Links "x.htm" gives counts 2 and 1 and throws a
            // ScriptException.
            if (picsItems.Length != link.Length)
                throw new ScriptException(string.Format("Pics 的个数是 {0} 而 Links 的个数是 {1}",
                    picsItems.Length, link.Length));
            for (int i = 0; i < link.Length; i++)
            {
                // Links are URL-encoded so a '|' or '&' inside a link can't split the list or
                // start a new flashVars entry; picture paths are not encoded.
                link[i] = HttpUtility.UrlEncode(link[i]);
            }
            int withText = 0;
            // withText is fixed at 0, so the movie height equals Height and no caption strip is
            // added.
            int swfHeight = withText == 1 ? height + 20 : height;
            string flashPath = context.PageInfo.GetGalbeniaWebResourceUrl("UI/Flash/imageSlide.swf");
            string text = "#";
            int position = 4;
            string textColor = "000000";
            string bgColor = "FFFFFF";
            string flashVars = "pics=" + string.Join("|", picsItems) +
                "&links=" + string.Join("|", link) +
                "&texts=" + text +
                "&borderwidth=" + width +
                "&borderheight=" + height +
                "&textheight=0" +
                "&button_pos=" + position +
                "&stop_time=" + stopTime +
                "&show_text=" + withText +
                "&txtcolor=" + textColor +
                "&bgcolor=" + bgColor;
            new Flash(width, swfHeight, flashPath, flashVars)
            { AllowNetworking = this.AllowNetworking }.Render(writer);
        }

        /// <summary>
        /// Empty items are kept, so a trailing comma in "a.jpg," yields two entries and changes the
        /// count compared in DoRender.
        /// </summary>
        private string[] Split(string str)
        {
            string[] items = str.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = context.ConvertUrl(items[i].Trim());
            }
            return items;
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public int StopTime
        {
            get { return stopTime; }
            set { stopTime = value; }
        }

        public string Pics
        {
            get { return pics; }
            set { pics = value; }
        }

        public string Links
        {
            get { return links; }
            set { links = value; }
        }

        public string AllowNetworking
        {
            get { return allowNetworking; }
            set { allowNetworking = value; }
        }
    }
}
