/*
 * Background sound control that renders a div around an optional zero-size embed element pointing
 * at Url. Url is required when rendering begins. The client script type and ClientID are both null
 * unless NeedClientScript is true, in which case a "MediaPlayer" script receives the url.
 */
using System;
using System.Security.Permissions;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using Galbenia.Web.Design;
using EID=Galbenia.Web.ErrorInfoDisplay;

namespace Galbenia.Web.Script.UI
{
    #region MediaPlayer
    /// <summary>
    /// 播放背景声音，一个网页最好只包含一个 MediaPlayer
    /// </summary>
    public class MediaPlayer : WebControlEx
    {
        private string url;
        private bool autoPlay = true;

        protected override string GetScriptTypeName()
        {
            // Returning null when no client script is needed matches the null ClientID below.
            if (!NeedClientScript)
                return null;

            return "MediaPlayer";
        }

        public override string ClientID
        {
            get
            {
                if (!NeedClientScript)
                    return null;

                return base.ClientID;
            }
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            if (String.IsNullOrEmpty(url))
                throw new MissingAttributeException("Url");

            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The embed is written only when AutoPlay is on; otherwise the div is closed empty.
            if (autoPlay)
            {
                writer.WriteBeginTag("embed");
                writer.WriteAttribute("autostart", true);	// 自动播放。
                writer.WriteAttribute("loop", false);	// MIDI，Loop 属性必须设为 False。
                // A 0 by 0 size keeps the player invisible.
                writer.WriteWidthAttribute("0");
                writer.WriteHeightAttribute("0");
                writer.WriteSrcAttribute(context.PageInfo.GetWebResourceUrl(url));
                writer.WriteEndTag();
            }
            // Closes the div opened in BeginRender.
            writer.WriteEndTag();
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("url", url);
        }

        /// <summary>
        /// 获取或设置音乐的 URL。
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// 获取或设置是否自动播放。
        /// </summary>
        public bool AutoPlay
        {
            get { return autoPlay; }
            set { autoPlay = value; }
        }
    }
	#endregion
}
