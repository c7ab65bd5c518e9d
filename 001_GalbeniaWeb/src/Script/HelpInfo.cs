/*
 * Serializable settings for a help popup: a URL, a size defaulting to 300 by 200, and a position,
 * which ToObject copies into a HashObject for the client.
 */
using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 帮助弹出框
    /// </summary>
    [Serializable]
    public class HelpInfo
    {
        private string helpUrl;
        private int width = 300;
        private int height = 200;
        private Position position = Position.Default;

        /// <summary>
        /// Leaves HelpUrl null until it is set.
        /// </summary>
        public HelpInfo() { }
        public HelpInfo(string helpUrl)
        {
            this.helpUrl = helpUrl;
        }

        /// <summary>
        /// 帮助地址
        /// </summary>
        public string HelpUrl
        {
            get { return helpUrl; }
            set { helpUrl = value; }
        }

        /// <summary>
        /// 宽度（默认300）
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 高度（默认200）
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// 弹出窗口位置
        /// </summary>
        public Position Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Keys are helpUrl, width, height and position; helpUrl is null if never set, and position
        /// is added as the Position value itself.
        /// </summary>
        public IHashObject ToObject()
        { 
            IHashObject hashInfo = new HashObject();
            hashInfo.Add("helpUrl", helpUrl);
            hashInfo.Add("width", width);
            hashInfo.Add("height", height);
            hashInfo.Add("position", position);
            return hashInfo;
        }
    }
}
