/*
 * Renders the root page tag of a script page in one of three shapes: a full HTML document, a
 * length-prefixed delta response for asynchronous requests, or a div for a page part that is
 * merged into the root page. While the body renders, child tags call the Register and Add members.
 * These collect CSS links, script includes, style and script blocks and init scripts in this
 * instance's collections, and the render methods emit those collections afterwards, so the body
 * must run before any of them is written. DoPrepareScript and DoPrepareInitScript build the client
 * start-up code as text. That code creates a client form object, pushes settings, request
 * parameters, data and validation rules into it, and wires page events to the action object named
 * by ActionType. Page IDs are hashes of the controller name plus request parameters, and a shared
 * cache keyed by that ID can hold body HTML that was already rendered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Galbenia.Logging;
using Galbenia.Common;
using Galbenia.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Html;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Configuration;
using Galbenia.Web.Script.Helper;
using Galbenia.Web.Security;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Validation;
using Galbenia.Web.Script.Core;
using Galbenia.Web.Security.Common;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 标记<controls:Page>
    /// </summary>
    [ChildType(typeof(WebControl), typeof(Hotkey), typeof(LiteralControl),
        typeof(WebServiceTag), typeof(RunTag), typeof(Galbenia.Web.Script.Actions.Report), typeof(Galbenia.Web.Script.Doc.SimpleHtmlTag), TypeName = "Control"
        )]
    [NotChildType(typeof(TabPage), typeof(Column), typeof(Galbenia.Web.Script.Content.HintMenuItem),
                typeof(Galbenia.Web.Script.Content.PanelCaption), typeof(Galbenia.Web.Script.Content.PanelTab), typeof(Galbenia.Web.Script.Content.LinkCommandParam),
                typeof(Galbenia.Web.Script.Content.CustomColumn))]
    public class PageTag : Tag
    {
        /// <summary>
        /// Separates the length, the type and the content inside every block that
        /// DoPrepareDeltaBlock writes into an asynchronous response.
        /// </summary>
        private const char LengthEncodeDelimiter = '|';
        /// <summary>
        /// Set from writer.Indenting in DoTag. When true, generated script gets line breaks and a
        /// four-space indent. When false, it is written as one unbroken run of statements.
        /// </summary>
        private bool isDebuggingOutput;
        private bool isSupportedBrowser = true;
        /// <summary>
        /// setFull and setResize record whether FullWindow or AllowResize was assigned at all. The
        /// form setting is emitted whenever the property was set, even to false, and is left out
        /// entirely otherwise.
        /// </summary>
        private bool fullWindow;
        private bool setFull;
        private bool allowResize;
        private bool setResize;
        private int minWidth;
        private int minHeight;
        private string title = "无标题页";
        private string icon = string.Empty;
        /// <summary>
        /// The default comes from the application settings; it is written into the head as the
        /// content-type charset.
        /// </summary>
        private string charset = GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
        private string id;
        private string configGUID;
        private string skinName;
        /// <summary>
        /// Holds Margin and CssStyle; its value is written on the body element of a full page or on
        /// the wrapping div of a top-aligned delta.
        /// </summary>
        private CssStyleCollection style = new CssStyleCollection();
        private object dataSource;
        private object tag;
        private string cssClass;
        private string actionType;
        private string onResize;
        private string onLoaded;
        private string onClose;
        private string onChange;
        private string onActive;
        private string onDeactive;
        private string closeButton;
        private HAlign hAlign;
        private VAlign vAlign;
        private string activeControl;
        /// <summary>
        /// Both collections are keyed by a registration key. Assigning an existing key replaces its
        /// URL, so each key produces at most one tag. Tags are written in the order the keys were
        /// first registered.
        /// </summary>
        private NameValueCollection cssLinks = new NameValueCollection();
        private NameValueCollection scriptIncludes = new NameValueCollection();
        /// <summary>
        /// The key always equals the URL. The full page and page part skip an entry whose key is
        /// already in scriptIncludes; otherwise it is emitted after every regular include.
        /// </summary>
        private NameValueCollection afterScriptIncludes = new NameValueCollection();
        private string[] actionScriptPaths;
        private string actionTypeName;
        /// <summary>
        /// Non-null only when ActionType yields a non-empty type name. Its presence makes
        /// GetScriptEvent wrap handlers in a delegate and makes the init script create and
        /// initialize an action object.
        /// </summary>
        private string actionId;
        private IList<string> styleBlocks;
        private IList<string> scriptBlocks;
        private IList<string> initScripts = new List<string>();
        /// <summary>
        /// Concatenated init scripts of page parts rendered into this root page. It stays null
        /// until the first part arrives, and once non-null it makes DoPrepareScript emit the init
        /// function even without own init scripts.
        /// </summary>
        private string pagePartInitScripts;
        private IList<string> pagePartIDs;
        private JavaScriptSerializer serializer;
        /// <summary>
        /// Maps a client validation node name to the type whose rules are rendered for it. The
        /// empty key stands for the form's root node.
        /// </summary>
        private Dictionary<string, Type> validationTypes = new Dictionary<string, Type>();
        private NameValueCollection metas;
        /// <summary>
        /// controls maps each registered control ID to its control so that AddControl can reject
        /// duplicates; controlIds holds the last number handed out per prefix by GetControlID.
        /// </summary>
        private Hashtable controls = new Hashtable();
        private Hashtable controlIds = new Hashtable();
        private string internalId;
        private string _postfix;
        /// <summary>
        /// When true, DoPrepareInitScript loads form configuration data by ConfigGUID and passes it
        /// to form.set_configData.
        /// </summary>
        public bool HasConfigData;

        /// <summary>
        /// 初始化PageTag的新实例
        /// </summary>
        public PageTag()
        {
        }

        /// <summary>
        /// 实现标签运行算法的虚拟方法
        /// 复写该方法以实现标签的呈现方式
        /// </summary>
        /// <param name="writer"></param>
        public override void DoTag(HtmlTextWriter writer)
        {
            HttpRequest request = context.Request;
            // Only Internet Explorer with a major version below 6 counts as unsupported. A null
            // request, as outside the web, counts as supported. Unsupported browsers receive an
            // alert instead of the page script and includes.
            isSupportedBrowser = (request == null || request.Browser.Browser != "IE" || request.Browser.MajorVersion >= 6);
            isDebuggingOutput = writer.Indenting;
            // Runs before any rendering so that actionId and actionScriptPaths exist by the time
            // child tags call GetScriptEvent and the action scripts are registered.
            InitActionType();
            if (TagScript.GspxResolveCache != null)
            {
                // Adds an empty cache entry for this page ID under the cache lock before
                // rendering. As a result, CachedGspxResolve usually finds the entry and can store
                // the rendered body into it.
                lock (TagScript.GspxResolveCache)
                {
                    if (!TagScript.GspxResolveCache.ContainsKey(this.ID))
                    {
                        TagScript.GspxResolveCache.Add(this.ID, new TagScript.GspxResolveItem());
                    }
                }
            }
            // A page-part stage renders only a div merged into the root page. Otherwise an
            // asynchronous request gets a delta stream and a normal request gets the whole HTML
            // document.
            if (context.PageStage != PageStage.RunPagePart)
            {
                if (!IsAsyncRequest)
                {
                    DoRenderPage(writer);
                }
                else
                {
                    DoRenderDelta(writer);
                }

            }
            else
            {
                DoRenderPagePart(writer);
            }
        }

        /// <summary>
        /// Splits ActionType into a type name and script paths. The action ID is built only for a
        /// non-empty name, so for page ID "k9" it becomes "$k9$__action".
        /// </summary>
        private void InitActionType()
        {
            ParseActionType(this.actionType, out this.actionTypeName, out this.actionScriptPaths);
            if (!string.IsNullOrEmpty(this.actionTypeName))
            {
                this.actionId = "$" + this.ID + "$" + "__action";
            }
        }

        /// <summary>
        /// The first comma-separated item is the type name and the rest are script paths, all
        /// trimmed. For "My.Action, ab/x.js, y.js" the name is "My.Action" and the paths are
        /// "ab/x.js" and "y.js". With no comma the whole string becomes the name and no paths are
        /// set.
        /// </summary>
        private static void ParseActionType(string actionType, out string actionTypeName, out string[] actionScriptPaths)
        {
            if (actionType != null)
            {
                string[] paths = actionType.Split(',');

                if (paths.Length >= 2)
                {
                    actionTypeName = paths[0].Trim();
                    actionScriptPaths = new string[paths.Length - 1];

                    for (int i = 1; i < paths.Length; i++)
                    {
                        actionScriptPaths[i - 1] = paths[i].Trim();
                    }
                }
                else
                {
                    // A value without a comma is used as it stands, without trimming. An empty
                    // string gives an empty name, for which InitActionType builds no action ID.
                    actionTypeName = actionType;
                    actionScriptPaths = null;
                }
            }
            else
            {
                actionTypeName = null;
                actionScriptPaths = null;
            }
        }

        /// <summary>
        /// Splits a comma-separated list and trims each item. For "a.js, b.js" it returns "a.js"
        /// and "b.js". Null input returns null, while an empty string returns one empty item.
        /// </summary>
        private static string[] ParseTestJs(string testJs)
        {
            if (testJs != null)
            {
                string[] arr = testJs.Split(',');
                string[] result = new string[arr.Length];

                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = arr[i].Trim();
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Turns an event attribute into client script. Inline handlers accepted by
        /// InlineEventHandler.Parse are returned in the form Parse leaves them in. Without an
        /// action, or with a dotted name such as "obj.fn", the value is used unchanged. A plain
        /// method name is bound to the action object.
        /// </summary>
        internal string GetScriptEvent(string method)
        {
            if (InlineEventHandler.Parse(ref method))
            {
                return method;
            }

            if (actionId == null)
            {
                return method;
            }

            int rsIndex = method.IndexOf('.');

            if (rsIndex > 0)
            {
                return method;
            }

            // For actionId "$k9$__action" and method "onSave" this yields
            // $createDelegate($k9$__action,"onSave"). The action ID is written unquoted, so the
            // client reads it as a script identifier.
            return "$createDelegate(" + actionId + ",\"" + method + "\")";
        }

        /// <summary>
        /// Hands out sequential IDs per prefix for the lifetime of this page instance. The first
        /// call with "btn" returns "btn1" and the next returns "btn2".
        /// </summary>
        internal string GetControlID(string prefix)
        {
            int prefixNum;

            if (!controlIds.ContainsKey(prefix))
            {
                prefixNum = 1;
            }
            else
            {
                prefixNum = ((int)controlIds[prefix]) + 1;
            }

            controlIds[prefix] = prefixNum;

            return prefix + prefixNum;
        }

        /// <summary>
        /// Prefixes a control ID with the page ID, so "name" on page "k9" becomes "$k9$name". Null
        /// or empty IDs come back unchanged.
        /// </summary>
        public string GetControlClientID(string id)
        {
            string clientID = id;

            if (!string.IsNullOrEmpty(id))
            {
                clientID = "$" + this.ID + "$" + id;
            }

            return clientID;
        }

        /// <summary>
        /// 页面使用的皮肤名称
        /// </summary>
        public string SkinName
        {
            get
            {
                // The skin stored in the user's session wins. After that comes the skin set on the
                // tag, and finally the application's default skin.
                string curSkinName = UserSkinInfo.GetSkinName(context.Session);
                if (!string.IsNullOrEmpty(curSkinName))
                {
                    return curSkinName;
                }

                if (!string.IsNullOrEmpty(skinName))
                {
                    return skinName;
                }
                return GalbeniaWebSection.ApplicationSettings.DefaultSkinName;
            }
            set
            {
                skinName = value;
            }
        }

        private string GetSkinBasePath(string skinName)
        {
            // For skin "blue" this gives "skins/blue/"; it is relative and needs a resource root
            // in front of it.
            return "skins/" + skinName + "/";
        }

        private string SkinBasePath
        {
            get
            {
                return GetSkinBasePath(SkinName);
            }
        }

        /// <summary>
        /// Renders a page part inside the root page. The part's body goes into a div carrying this
        /// part's ID and class, and then every CSS link, script include, style block and init
        /// script it collected is handed to the root page, which writes them out with its own
        /// output.
        /// </summary>
        private void DoRenderPagePart(HtmlTextWriter writer)
        {
            // Registers the controller web-service script and action scripts first; includes
            // registered by child tags during InvokeBody are added to the same collections.
            CheckRegisterOtherScriptInclude();

            writer.WriteBeginDiv();
            writer.WriteClassAttribute(this.CssClass);
            writer.WriteIdAttribute(this.ID);
            InvokeBody(writer);
            writer.WriteEndTag();

            // The root tag of the rendering context is expected to be a PageTag; any other type
            // makes this cast throw.
            PageTag rootPage = ((PageTag)context.RootTag);

            foreach (string key in cssLinks)
            {
                rootPage.RegisterCssLink(key, cssLinks[key]);
            }

            foreach (string key in scriptIncludes)
            {
                rootPage.RegisterScriptInclude(key, scriptIncludes[key]);
            }

            foreach (string key in afterScriptIncludes)
            {
                // After-includes are forwarded as ordinary includes on the root page, and only
                // when this part has no regular include under the same key.
                if (string.IsNullOrEmpty(scriptIncludes[key]))
                {
                    rootPage.RegisterScriptInclude(key, afterScriptIncludes[key]);
                }
            }

            if (styleBlocks != null)
            {
                foreach (string styleBlock in styleBlocks)
                {
                    rootPage.AddStyleBlock(styleBlock);
                }
            }

            // This local builder shadows the field of the same name. The field of this part stays
            // untouched, and the text goes to the root page instead.
            StringBuilder pagePartInitScripts = new StringBuilder();
            DoPrepareInitScript(pagePartInitScripts, false);
            // When the part had no init scripts and no children of its own, nothing was emitted. A
            // form variable is declared anyway because the set_url statement that follows refers
            // to it.
            if (pagePartInitScripts.Length == 0)
            {
                pagePartInitScripts.Append("var form = Sys.Application.getForm(\"").Append(this.ID).Append("\", false);");
            }
            //强迫服务器端form对象切换页面
            pagePartInitScripts.Append("form.set_url('~/").Append(context.PageInfo.ScriptPath).Append("');");

            if (pagePartInitScripts.Length > 0)
            {
                // The root page adds this text to its pagePartInitScripts and the part ID to its
                // child list. Its DoPrepareScript then places the text inside the root init
                // function, ahead of the root's own form setup, and passes the IDs to
                // form._addChilds.
                this.ScriptAppendLine(pagePartInitScripts);
                rootPage.AddPagePartInitScript(pagePartInitScripts.ToString());
                rootPage.AddPagePart(ID);
            }
        }

        /// <summary>
        /// Builds the full HTML document. The body is rendered first into a buffer because
        /// rendering it registers the links, includes and blocks that belong in the head. Only then
        /// is the head written, followed by the buffered body.
        /// </summary>
        internal void DoRenderPage(HtmlTextWriter writer)
        {
            string rootPath = GalbeniaWebResourceRootPath;
            string skinPath = GetSkinPath(rootPath);

            // The fixed keys "__common" and "__skin" make a later registration under the same key
            // replace these links instead of adding another.
            RegisterCssLink("__common", rootPath + "skins/common.css");
            RegisterCssLink("__skin", skinPath + "skin.css");

            IList<string> additionalCssList = GalbeniaWebSection.ApplicationSettings.AdditionalCssList;
            if (additionalCssList != null)
            {
                foreach (string cssFile in additionalCssList)
                {
                    string cssUtl;
                    // Paths starting with "~/" are converted as application URLs. Any other entry
                    // is treated as an embedded resource of the configured pages assembly.
                    if (cssFile.StartsWith("~/"))
                    {
                        cssUtl = context.ConvertUrl(cssFile);

                    }
                    else
                    {
                        cssUtl = Page.GetWebResourceUrl(GalbeniaWebSection.ApplicationSettings.PagesAssembly, cssFile);
                    }

                    RegisterCssLink(cssUtl);
                }
            }

            RegisterScriptInclude("__skin", skinPath + "skin.js");
            // The language script is optional: if looking up its URL throws, the error is logged
            // and the page is rendered without it.
            if (Settings.ILanguage != null)
            {
                string scriptUrl = null;
                try
                {
                    //检查目标机器是因为由于目标机器语言设置和默认设置不一致而产生异常
                    CultureInfo ci = new CultureInfo(1);   
                    scriptUrl = Settings.ILanguage.GetScriptUrl(null);
                }
                catch (Exception)
                {
                    //日志处理
                    Log.Error("获取语言包地址出错---------Settings.ILanguage.GetScriptUrl()");
                }

                if (!string.IsNullOrEmpty(scriptUrl))
                {
                    RegisterScriptInclude("__language", scriptUrl);
                }
            }
            RegisterGalbeniaScripts();
            if (GalbeniaWebSection.ApplicationSettings.IsWebUnitAssembly)
            {
                RegisterScriptResourceInclude("Galbenia.WebUnit", "js/assert.js");
            }
            // Collects the body, its script includes and its script in memory; the buffer becomes
            // part of the output only after the head has been written.
            StringBuilder builder = new StringBuilder(1024 * 64);
            HtmlTextWriter tempWriter = new HtmlTextWriter(builder, writer.Indenting);
            tempWriter.WriteBeginBody();
            tempWriter.WriteClassAttribute(HtmlUtils.JoinCssClass(SkinName, this.CssClass));
            tempWriter.WriteStyleAttribute(style.Value);
            tempWriter.PageId = this.ID;
            // When the resolve cache setting is on, the body is not rendered here. A loading
            // placeholder is written in its place, and RegisterGalbeniaScripts adds three extra
            // framework scripts for that mode.
            if (!Settings.GspxResolveCache)
            {
                this.InvokeBody(tempWriter);
            }
            else
            {
                tempWriter.WriteText("<div id=\"LoadingFirst\">欢迎访问，正在加载...</div>");
            }

            // Runs after InvokeBody, so the web-service and action scripts come after framework
            // scripts but join includes registered by child tags in one collection.
            CheckRegisterOtherScriptInclude();

            if (isSupportedBrowser)
            {
                #region 输入脚本
                int i;
                for (i = 0; i < scriptIncludes.Count; i++)
                {
                    // Reading a NameValueCollection by position returns the value, that is, the
                    // URL registered for each key.
                    tempWriter.WriteScriptInclude(scriptIncludes[i]);
                }
                for (i = 0; i < afterScriptIncludes.Count; i++)
                {
                    string key = afterScriptIncludes[i];

                    // After-includes are written after all regular includes and skipped when a
                    // regular include already uses the same key.
                    if (string.IsNullOrEmpty(scriptIncludes[key]))
                    {
                        tempWriter.WriteScriptInclude(key);
                    }
                }
                #endregion
            }

            // Script is written only when there are init scripts, page-part scripts or script
            // blocks; otherwise the body ends without a script element.
            if (initScripts.Count > 0 || pagePartInitScripts != null || scriptBlocks != null)
            {
                this.DoRenderScript(tempWriter, rootPath, SkinName, skinPath);
            }

            tempWriter.WriteEndTag();

            // The head is written only now, so CSS links and style blocks added while the body
            // rendered are included.
            writer.WriteBeginHtml();
            writer.WriteBeginHead();
            writer.WriteTitle(title);
            writer.WriteContentType(charset);
            this.AddOtherMetas(writer);
            AddWebIcon(writer);
            this.AddCssStyle(writer);

            writer.WriteEndTag();

            writer.Write(builder.ToString());

            writer.WriteEndHtml();
        }

        /// <summary>
        /// Writes every registered CSS link and then, if any style blocks exist, one style element
        /// holding all of them in the order they were added.
        /// </summary>
        private void AddCssStyle(HtmlTextWriter writer)
        {
            int i;
            for (i = 0; i < cssLinks.Count; i++)
            {
                writer.WriteCssLink(cssLinks[i]);
            }

            bool hasStyle = (styleBlocks != null && styleBlocks.Count > 0);

            if (hasStyle)
            {
                writer.WriteBeginStyle();
            }

            if (hasStyle)
            {
                for (int iii = 0; iii < styleBlocks.Count; iii++)
                {
                    writer.WriteText(styleBlocks[iii]);
                }
            }

            if (hasStyle)
            {
                writer.WriteEndTag();
            }
        }

        /// <summary>
        /// Writes a shortcut icon link only when Icon is non-empty.
        /// </summary>
        private void AddWebIcon(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(icon))
            {
                writer.WriteBeginTag("link");
                writer.WriteAttribute("rel", "shortcut icon");
                writer.WriteAttribute("type", "image/x-icon");
                writer.WriteAttribute("href", icon);
                writer.WriteEndInlineTag();
            }
        }

        /// <summary>
        /// The default is the Galbenia resource root plus "skins/&lt;name&gt;/". A skin known to
        /// ThemeManager instead uses its own assembly's resource root plus its SkinPath, and
        /// outside the web that root is empty.
        /// </summary>
        private string GetSkinPath(string rootPath)
        {
            string skinPath = rootPath + SkinBasePath;
            SkinInfo skin = null;

            if (ThemeManager.TryGetSkin(SkinName, out skin))
            {
                rootPath = context.IsWeb ? PageInfo.GetAssemblyWebResourceRootPath(skin.Assembly.GetName().Name, true) : string.Empty;
                skinPath = rootPath + skin.SkinPath;
            }

            return skinPath;
        }

        private void AddOtherMetas(HtmlTextWriter writer)
        {
            // The X-UA-Compatible http-equiv meta is always written first, even when no other
            // metas were added.
            WriteMeta(writer, "X-UA-Compatible", "IE=edge", "http-equiv");
            if (metas == null)
            {
                return;
            }

            // Custom metas, added through the lazily created Metas collection, use the name
            // attribute.
            foreach (string name in metas.Keys)
            {
                WriteMeta(writer, name, metas[name],"");
            }
        }

        /// <summary>
        /// An empty nameKey means the attribute is "name"; otherwise nameKey itself is the
        /// attribute name, as with "http-equiv".
        /// </summary>
        private void WriteMeta(HtmlTextWriter writer, string name, string content,string nameKey)
        {
            writer.WriteBeginTag("meta");
            writer.WriteAttribute(string.IsNullOrEmpty(nameKey) ? "name" : nameKey, name);
            writer.WriteAttribute("content", content);
            writer.WriteEndTag();
        }

        /// <summary>
        /// Builds the asynchronous response as a run of length-prefixed blocks. The blocks follow
        /// in this order: page ID, title, horizontal alignment, version-tips flag, HTML, style
        /// blocks, one block per CSS link and script include, script, and active control. The
        /// client can read the stream block by block using the lengths.
        /// </summary>
        private void DoRenderDelta(HtmlTextWriter writer)
        {
            StringBuilder output = new StringBuilder();
            DoPrepareDeltaBlock(output, "pageId", this.ID);
            if (!string.IsNullOrEmpty(title))
            {
                DoPrepareDeltaBlock(output, "pageTitle", title);
            }

            // The body is rendered, or taken from the cache, before the web-service and action
            // scripts are registered; all includes are written below only after both have run.
            string html = GetHtml(writer);

            CheckRegisterOtherScriptInclude();

            if (this.hAlign != HAlign.Default)
            {
                DoPrepareDeltaBlock(output, "hAlign", ((int)hAlign).ToString());
            }

            #region 服务器异步处理中，支持显示版本变化信息功能支持
            // The application setting is sent even when missing, in which case the block's content
            // is empty.
            DoPrepareDeltaBlock(output, "showVersionTips", Galbenia.Configuration.AppSettings.GetString("Galbenia.ShowVersionTips"));
            #endregion
            DoPrepareDeltaBlock(output, "html", html);
            if (styleBlocks != null && styleBlocks.Count > 0)
            {
                DoPrepareDeltaBlock(output, "styleBlock", GetStyleBlocks());
            }
            int i;
            for (i = 0; i < cssLinks.Count; i++)
            {
                DoPrepareDeltaBlock(output, "styleInclude", cssLinks[i]);
            }
            for (i = 0; i < scriptIncludes.Count; i++)
            {
                DoPrepareDeltaBlock(output, "scriptInclude", scriptIncludes[i]);
            }
            // Unlike the full page, this loop does not check for after-includes that share a key
            // with a regular include.
            for (i = 0; i < afterScriptIncludes.Count; i++)
            {
                DoPrepareDeltaBlock(output, "scriptInclude", afterScriptIncludes[i]);
            }

            if (initScripts.Count > 0 || pagePartInitScripts != null || scriptBlocks != null)
            {
                // isAsync true skips the global variables and Sys.Application.initialize, and
                // makes the form be fetched with true plus given its script path.
                DoPrepareDeltaBlock(output, "scriptBlock", DoPrepareScript(true, null, null));
            }

            if (!string.IsNullOrEmpty(activeControl))
            {
                DoPrepareDeltaBlock(output, "activeControl", activeControl);
            }

            writer.Write(output.ToString());
        }

        /// <summary>
        /// Returns the body HTML of a delta. Cached HTML for this page ID is returned directly, in
        /// which case InvokeBody does not run and child tags register nothing.
        /// </summary>
        private string GetHtml(HtmlTextWriter writer)
        {
            TagScript.GspxResolveItem gp;
            if (TagScript.GspxResolveCache != null && TagScript.GspxResolveCache.TryGetValue(this.ID, out gp) && !string.IsNullOrEmpty(gp.GspxResolved))
            {
                return gp.GspxResolved;
            }
            StringBuilder builder = new StringBuilder(1024 * 64);
            HtmlTextWriter tempWriter = new HtmlTextWriter(builder, writer.Indenting);
            tempWriter.PageId = this.ID;
            bool valignTop = (vAlign == Galbenia.Web.Script.VAlign.Top);

            // Top alignment wraps the body in a div with the page class and style. Any other
            // alignment uses a one-cell, full-height table whose cell carries the vertical
            // alignment.
            if (valignTop)
            {
                tempWriter.WriteBeginDiv();
                tempWriter.WriteClassAttribute(this.CssClass);
                tempWriter.WriteStyleAttribute(style.Value);
            }
            else
            {
                tempWriter.WriteBeginTable();
                tempWriter.WriteTableAttribute();
                tempWriter.WriteHeightAttribute("100%");
                tempWriter.WriteBeginTr();
                tempWriter.WriteBeginTd();
                tempWriter.WriteVAlignAttribute(vAlign);
            }

            this.InvokeBody(tempWriter);

            // Closes the cell and the row of the table layout; the end tag after this block then
            // closes either the table or the div.
            if (!valignTop)
            {
                tempWriter.WriteEndTag();
                tempWriter.WriteEndTag();
            }

            tempWriter.WriteEndTag();
            // The finished body may be stored in the resolve cache here, so later delta requests
            // for the same page ID can skip rendering.
            CachedGspxResolve(tempWriter);
            return builder.ToString();
        }

        /// <summary>
        /// Stores the writer's buffer in the cache entry of this page. When no entry exists yet,
        /// only an empty entry is added under the cache lock, and the HTML is stored on a later
        /// call. The writer's PageId is set to this ID by GetHtml, so both lookups use the same
        /// key.
        /// </summary>
        private void CachedGspxResolve(HtmlTextWriter writer)
        {
            string pageId = writer.PageId;
            if (TagScript.GspxResolveCache == null)
            {
                return;
            }
            TagScript.GspxResolveItem gp;
            if (TagScript.GspxResolveCache.TryGetValue(pageId, out gp))
            {
                TagScript.GspxResolveCache[this.ID].GspxResolved = writer.Buffer;
            }
            else
            {
                bool lockTaken = false;
                Dictionary<string, TagScript.GspxResolveItem> dic = null;
                try
                {
                    // Monitor.Enter with a lockTaken flag lets the finally block release the lock
                    // only when it was actually acquired.
                    Monitor.Enter(dic = TagScript.GspxResolveCache, ref lockTaken);
                    if (!TagScript.GspxResolveCache.TryGetValue(pageId, out gp))
                    {
                        TagScript.GspxResolveCache.Add(pageId, new TagScript.GspxResolveItem());
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(dic);
                    }
                }
            }
        }

        /// <summary>
        /// Joins all style blocks, one per line, and points relative url(" references at the
        /// directory of the current script.
        /// </summary>
        private string GetStyleBlocks()
        {
            StringBuilder stb = new StringBuilder();
            for (int i = 0; i < styleBlocks.Count; i++)
            {
                stb.AppendLine(styleBlocks[i]);
            }

            string result = stb.ToString();
            string path = context.PageInfo.ScriptPath;
            int rsIndex = path.LastIndexOf('/');
            string scriptPath = GetWebResourceBasePath();

            // With ScriptPath "mod/sub/page.gspx" and resource base B, url("img.png") becomes
            // url("Bmod/sub/img.png"). A path without a slash, or one whose only slash is at index
            // 0, gets just B. Only the double-quoted url(" form is rewritten.
            if (rsIndex > 0)
            {
                scriptPath += path.Substring(0, rsIndex + 1);
            }

            result = result.Replace("url(\"", "url(\"" + scriptPath);

            return result;
        }

        /// <summary>
        /// Writes a block of type "redirect" in the same length-prefixed format as the page deltas.
        /// </summary>
        internal static void PrepareAsyncPageRedirectBlock(StringBuilder output, string content)
        {
            DoPrepareDeltaBlock(output, "redirect", content);
        }

        /// <summary>
        /// Writes a block of type "error" in the same length-prefixed format.
        /// </summary>
        internal static void PrepareAsyncPageErrorBlock(StringBuilder output, string content)
        {
            DoPrepareDeltaBlock(output, "error", content);
        }

        /// <summary>
        /// Writes one block as length, type and content, each followed by '|'. Content "abc" of
        /// type "html" gives "3|html|abc|". The length counts UTF-16 characters in invariant
        /// digits, and null content is sent as "0|type||".
        /// </summary>
        private static void DoPrepareDeltaBlock(StringBuilder output, string type, string content)
        {
            if (content == null)
            {
                content = string.Empty;
            }

            output.Append(content.Length.ToString(CultureInfo.InvariantCulture)).Append(LengthEncodeDelimiter);
            output.Append(type).Append(LengthEncodeDelimiter);
            output.Append(content).Append(LengthEncodeDelimiter);
        }

        /// <summary>
        /// 页面运行在异步方式下
        /// </summary>
        public bool IsAsyncRequest
        {
            get
            {
                return context.IsAsyncRequest;
            }
        }

        /// <summary>
        /// Outside the web both root paths are empty, so resource URLs become the bare relative
        /// paths.
        /// </summary>
        private string GalbeniaWebResourceRootPath
        {
            get
            {
                if (!context.IsWeb)
                {
                    return string.Empty;
                }

                return PageInfo.GetAssemblyWebResourceRootPath("Galbenia.Web", true);
            }
        }

        private string GalbeniaScriptResourceRootPath
        {
            get
            {
                if (!context.IsWeb)
                {
                    return string.Empty;
                }

                return PageInfo.GetAssemblyWebResourceRootPath("Galbenia.Web", false);
            }
        }

        /// <summary>
        /// Returns four spaces when debugging output is on. Otherwise it returns null, which
        /// StringBuilder.Append ignores.
        /// </summary>
        private string GetIdent()
        {
            if (!isDebuggingOutput)
            {
                return null;
            }

            return new string(' ', 4);
        }

        /// <summary>
        /// Wraps the prepared page script in a script element, or puts an upgrade alert there for
        /// unsupported browsers.
        /// </summary>
        private void DoRenderScript(HtmlTextWriter writer, string rootPath, string skinName, string skinPath = null)
        {
            writer.WriteBeginScript();

            if (isSupportedBrowser)
            {
                writer.Write(DoPrepareScript(false, rootPath, skinName, skinPath));
            }
            else
            {
                writer.Write("alert('当前浏览器的版本低于6.0，请升级到更高版本后再使用本系统');");
            }
            writer.WriteEndTag();
        }

        /// <summary>
        /// Copies every script block as written, one after another, before any generated start-up
        /// code.
        /// </summary>
        private void DoPrepareGspxScriptBlock(StringBuilder script)
        {
            if (scriptBlocks != null && scriptBlocks.Count > 0)
            {
                for (int i = 0; i < scriptBlocks.Count; i++)
                {
                    script.Append(scriptBlocks[i]);
                }

                ScriptAppendLine(script);
            }
        }

        /// <summary>
        /// Adds a line break only in debugging output, so compact output keeps statements on one
        /// line.
        /// </summary>
        private void ScriptAppendLine(StringBuilder script)
        {
            if (isDebuggingOutput)
            {
                script.AppendLine();
            }
        }

        /// <summary>
        /// Writes the statements that configure the client form. They run in a fixed order: the
        /// form is obtained, the action is created, page init scripts run, settings are applied,
        /// doInit runs, then data binding, validation, events and child parts, and
        /// action.initialize comes last. Without init scripts and child parts nothing is written.
        /// </summary>
        private void DoPrepareInitScript(StringBuilder script, bool isAsync)
        {
            if (initScripts.Count == 0 && pagePartIDs == null)
            {
                return;
            }

            string ident = GetIdent();
            script.Append(ident).Append("var form = Sys.Application.getForm(\"").Append(this.ID).Append("\", ").Append(isAsync ? "true" : "false").Append(");");
            ScriptAppendLine(script);

            if (actionId != null)
            {
                // The action object is created before the page init scripts, so those scripts can
                // refer to the local variable action.
                script.Append(ident).Append("var action = $createAction(\"").Append(actionTypeName).Append("\", \"");
                script.Append(actionId).Append("\", form);");
                ScriptAppendLine(script);
            }

            int i;
            for (i = 0; i < initScripts.Count; i++)
            {
                script.Append(ident).Append(initScripts[i]);
                ScriptAppendLine(script);
            }

            script.Append(ident).Append("if (form.set_internalId) { form.set_internalId(\"").Append(this.InternalID).Append("\"); }");
            ScriptAppendLine(script);

            // A ConfigID of zero is not sent.
            if (ConfigID != 0)
            {
                script.Append(ident).Append("form.set_configId(").Append(ConfigID.ToString()).Append(");");
            }
            // The config GUID is sent even when ConfigID is zero.
            script.Append(ident).Append("form.set_configGUID('").Append(this.ConfigGUID).Append("');");

            if (setResize)
            {
                script.Append(ident).Append("form.set_allowResize(").Append(allowResize ? "true" : "false").Append(");");
            }

            if (setFull)
            {
                script.Append(ident).Append("form.set_fullWindow(").Append(fullWindow ? "true" : "false").Append(");");
            }

            if (minWidth > 0)
            {
                // Minimum sizes are sent only when positive.
                script.Append(ident).Append("form.set_minWidth(").Append(minWidth.ToString()).Append(");");
            }

            if (minHeight > 0)
            {
                script.Append(ident).Append("form.set_minHeight(").Append(minHeight.ToString()).Append(");");
            }

            script.Append(ident).Append("form.set_rootUrl(\"").Append(WebUtils.AppRootPath).Append(context.PageInfo.RootPath).Append("\");");
            ScriptAppendLine(script);

            script.Append(ident).Append("form.set_baseUrl(\"").Append(context.PageInfo.BaseUrl).Append("\");");
            ScriptAppendLine(script);

            script.Append(ident).Append("form.set_resourcePath(\"").Append(GetWebResourceBasePath()).Append("\");");
            ScriptAppendLine(script);

            // Help information is looked up by InternalID when a help manager is configured, and
            // sent serialized when found.
            if (Settings.HelpManager != null)
            {
                HelpInfo helpInfo = Settings.HelpManager.GetHelpInfo(this.InternalID);
                if (helpInfo != null)
                {
                    script.Append(ident).Append("form.set_helpInfo(").Append(Serializer.Serialize(helpInfo.ToObject())).Append(");");
                    ScriptAppendLine(script);
                }
            }

            if (isAsync)
            {
                script.Append(ident).Append("form.set_scriptPath(\"").Append(context.PageInfo.ScriptPath).Append("\");");
                ScriptAppendLine(script);
            }

            if (HasConfigData)
            {
                IHashObject cfg = FormConfig.LoadData(this.ConfigGUID);

                if (cfg != null)
                {
                    script.Append(ident).Append("form.set_configData(").Append(Serializer.Serialize(cfg)).Append(");");
                }
            }

            if (context.Request != null)
            {
                // Request parameters come from the query string. The posted form is used only when
                // the query string has no entries.
                NameValueCollection gridParams = context.Request.QueryString;

                if (gridParams.Count == 0)
                {
                    gridParams = context.Request.Form;
                }

                if (gridParams.Count > 0)
                {
                    var hash = new Dictionary<string, object>();

                    foreach (string key in gridParams.Keys)
                    {
                        // Entries without a name are skipped. Those are values in a query string
                        // with no key.
                        if (!string.IsNullOrEmpty(key))
                        {
                            hash.Add(key, gridParams[key]);
                        }
                    }
                    script.Append(ident).Append("form.set_params(").Append(EscapeInlineJson(Serializer.Serialize(hash))).Append(");");
                    ScriptAppendLine(script);
                }
            }

            // With a controller web service, doInit gets "<ControllerName>._staticInstance".
            // Otherwise Append(null) adds nothing and the call is form.doInit();.
            script.Append(ident).Append("form.doInit(").Append(context.PageInfo.HasWebService ? context.PageInfo.ControllerName + "._staticInstance" : null).Append(");");
            ScriptAppendLine(script);

            if (dataSource != null)
            {
                // The data source type is registered under the empty key, so its validation rules
                // are rendered for the form's root node below.
                validationTypes.Add("", dataSource.GetType());
                // The serialized data is placed inside a single-quoted script string. Backslashes
                // are doubled and single quotes escaped so the JSON reaches dataBind unchanged,
                // and then '<' is escaped as above.
                script.Append(ident).Append("form.dataBind(").Append("'").Append(EscapeInlineJson(Serializer.Serialize(dataSource).Replace(@"\", @"\\").Replace("'", @"\'"))).Append("');");
                ScriptAppendLine(script);
            }

            string validationScript;
            // Validation types registered through ValidationTypes and the data source are rendered
            // as set nodes under their own keys.
            foreach (KeyValuePair<string, Type> pair in validationTypes)
            {
                if (ValidationManager.RenderScript(pair.Value, out validationScript, this.serializer))
                {
                    DoAppendValidationScript(script, ident, true, pair.Key, validationScript);
                }
            }

            foreach (KeyValuePair<string, object> pair in context.ValidationRules)
            {
                string target = pair.Key;
                object rule = pair.Value;

                // A rule that is a Type is set on the node named by the target's client ID. A
                // ValidationRule instead uses the raw target: it is set when the target is empty
                // and added when it is not.
                if (typeof(Type).IsInstanceOfType(rule))
                {
                    if (ValidationManager.RenderScript((Type)rule, out validationScript, this.serializer))
                    {
                        DoAppendValidationScript(script, ident, true, GetControlClientID(target), validationScript);
                    }
                }
                else if (ValidationManager.RenderScriptFromRule(target, (ValidationRule)rule, out validationScript, this.serializer))
                {
                    DoAppendValidationScript(script, ident, string.IsNullOrEmpty(target), target, validationScript);
                }
            }

            // Each event is registered only when its attribute is non-empty, and each goes through
            // GetScriptEvent so plain names bind to the action.
            this.AddFormEvent(script, ident, "active", onActive);
            this.AddFormEvent(script, ident, "deactive", onDeactive);
            this.AddFormEvent(script, ident, "close", onClose);
            this.AddFormEvent(script, ident, "change", onChange);
            this.AddFormEvent(script, ident, "loaded", onLoaded);
            this.AddFormEvent(script, ident, "resize", onResize);

            if (!string.IsNullOrEmpty(closeButton))
            {
                script.Append(ident).Append("form.set_closeButton(").Append(Serializer.Serialize(closeButton)).Append(");");
                ScriptAppendLine(script);
            }

            if (pagePartIDs != null)
            {
                // Child page-part IDs collected by AddPagePart are passed as a JSON array.
                script.Append(ident).Append("form._addChilds(").Append(Serializer.Serialize(pagePartIDs)).Append(");");
                ScriptAppendLine(script);
            }

            if (actionId != null)
            {
                script.Append(ident).Append("action.initialize();");
                ScriptAppendLine(script);
            }
        }

        private static string EscapeInlineJson(string json)
        {
            return json == null ? null : json.Replace("<", "\\u003c");
        }

        /// <summary>
        /// Emits form.add_&lt;name&gt;(handler, true); for example, "close" gives
        /// form.add_close(...).
        /// </summary>
        private void AddFormEvent(StringBuilder script, string ident, string name, string value)
        {
            if (!string.IsNullOrEmpty(value)) 
            {
                script.Append(ident).Append("form.add_" + name + "(").Append(GetScriptEvent(value)).Append(", true);");
                ScriptAppendLine(script);
            }
        }

        /// <summary>
        /// Passes a null path, so the result is the page's resource URL with nothing appended.
        /// </summary>
        private string GetWebResourceBasePath()
        {
            return GetWebResourceUrl(null);
        }

        /// <summary>
        /// Builds the whole page script: script blocks first, then, only when there are init
        /// scripts or page-part scripts, the start-up code. A full page also gets global variables
        /// and Sys.Application.initialize, while the delta path skips them.
        /// </summary>
        private string DoPrepareScript(bool isAsync, string rootPath, string skinName, string skinPath = "")
        {
            StringBuilder script = new StringBuilder();
            this.DoPrepareGspxScriptBlock(script);
            if (initScripts.Count > 0 || pagePartInitScripts != null)
            {
                // The global resource, skin and root variables are defined only for a full page
                // load, where the client has not yet received them.
                if (!isAsync)
                {
                    if (GalbeniaWebSection.ApplicationSettings.IsWebUnitAssembly)
                    {
                        script.Append("var __testing = true;");
                        ScriptAppendLine(script);
                    }

                    script.Append("var __galbeniaResourceURI = \"").Append(rootPath).Append("\";");
                    ScriptAppendLine(script);

                    script.Append("var __webResourceURI = \"").Append(GetWebResourceBasePath()).Append("\";");
                    ScriptAppendLine(script);

                    script.Append("var __skinBaseURI = \"").Append(rootPath).Append("skins/\";");
                    ScriptAppendLine(script);

                    script.Append("var __skinName = \"").Append(skinName).Append("\";");
                    ScriptAppendLine(script);


                    script.Append("var __skinPath = \"").Append(skinPath).Append("\";");
                    ScriptAppendLine(script);

                    script.Append("var __rootURI = \"").Append(WebUtils.AppRootPath).Append("\";");
                    ScriptAppendLine(script);

                    script.Append("var __isStandard = ").Append(context.Browser.IsStandard ? 1 : 0).Append(";");
                    ScriptAppendLine(script);

                    DoPrepareClientSettings(script);
                }

                // For page ID "k9" this opens function $k9$__init() { as an argument of
                // Sys.Application.add_init; the closing "});" is written at the end.
                script.Append("Sys.Application.add_init(function $").Append(this.ID).Append("$__init() {");
                ScriptAppendLine(script);

                string ident = GetIdent();

                if (!isAsync)
                {
                    //设置脚本解析URL
                    script.Append(ident).Append(@"Sys.Application.set_scriptPath(""").Append(context.PageInfo.ScriptPath).Append(@""");");
                    ScriptAppendLine(script);
                    ScriptAppendLine(script);
                }

                // Page-part init scripts are placed inside the root init function before the root
                // form setup. Appending a null string adds nothing.
                script.Append(pagePartInitScripts);
                DoPrepareInitScript(script, isAsync);

                if (!isAsync)
                {
                    ScriptAppendLine(script);

                    // Focus is set only on pages without page parts. An empty ActiveControl
                    // produces form.focusActiveControl(); with no argument.
                    if (pagePartInitScripts == null)
                    {
                        script.Append(ident).Append("form.focusActiveControl(");
                        if (!string.IsNullOrEmpty(activeControl))
                        {
                            script.Append('\"').Append(activeControl).Append('\"');
                        }
                        script.Append(");");
                        ScriptAppendLine(script);
                    }

                    if (InternalUtils.IsDebuggingSql(context.HttpContext))
                    {
                        HttpSessionState session = context.HttpContext.Session;
                        // A session flag makes the SQL monitor window open only once per session
                        // while SQL debugging is on.
                        if (session["__HasSqlMonitor"] == null)
                        {
                            session["__HasSqlMonitor"] = true;
                            script.Append(ident).AppendFormat("window.open('{0}_Sys/Admin/SqlMonitor.gspx', '__SqlMonitor');",
                                WebUtils.AppRootPath);
                            ScriptAppendLine(script);
                            script.Append(ident).Append("window.focus();");
                            ScriptAppendLine(script);
                        }
                    }
                }
                script.Append("});");
                ScriptAppendLine(script);
            }

            return script.ToString();
        }

        private void DoPrepareClientSettings(StringBuilder script)
        {
            // ReportInit adds to the object returned by Clone, not to Settings.ClientSettings
            // itself.
            IHashObject clientSettings = Settings.ClientSettings.Clone();

            ReportInit(clientSettings);

            script.Append("Sys.Application.initialize(").Append(Serializer.Serialize(clientSettings)).Append(");");
            ScriptAppendLine(script);
        }

        private void ReportInit(IHashObject clientSettings)
        {
            // Without a configured report initializer, ReportConfig is left out of the client
            // settings.
            IReportConfigInit initer = Settings.ReportConfig;

            if (initer == null)
            {
                return;
            }

            ReportConfig cfg = new ReportConfig();
            initer.Init(this.context.Session, cfg);
            clientSettings["ReportConfig"] = cfg;
        }

        private void DoAppendValidationScript(StringBuilder script, string ident, bool isSet, string name, string validationScript)
        {
            // For isSet true and name "amount" the statement is form.setValidationNode("amount",
            // <script>); otherwise addValidationNode is called.
            script.Append(ident).Append("form.").Append(isSet ? "set" : "add").Append("ValidationNode(\"").Append(name).Append("\", ").Append(validationScript).Append(");");
            ScriptAppendLine(script);
        }

        /// <summary>
        /// 将CSS链接注册为样式表文件
        /// 关键词与链接url等同
        /// </summary>
        /// <param name="url">CSS样式表的链接</param>
        public void RegisterCssLink(string url)
        {
            // Uses the URL as its own key, so registering the same URL twice yields one link.
            RegisterCssLink(url, url);
        }

        /// <summary>
        /// 将CSS链接注册为样式表文件
        /// </summary>
        /// <param name="key">样式表文件的验证关键词</param>
        /// <param name="url">样式表文件的链接</param>
        public void RegisterCssLink(string key, string url)
        {
            // Replaces the URL of an existing key in place, keeping that key's original position
            // in the output.
            cssLinks[key] = url;
        }

        /// <summary>
        /// 将脚本链接注册为JavaScript脚本文件
        /// 关键词与链接url等同
        /// </summary>
        /// <param name="src">脚本文件的连接URL</param>
        public void RegisterScriptInclude(string src)
        {
            // Uses the source URL as the key, so the same URL is included once.
            RegisterScriptInclude(src, src);
        }

        /// <summary>
        /// 将脚本链接注册为样式表文件
        /// </summary>
        /// <param name="key">脚本文件的验证关键词</param>
        /// <param name="src">脚本文件的连接URL</param>
        public void RegisterScriptInclude(string key, string src)
        {
            // Replaces the URL of an existing key while keeping its position among the includes.
            scriptIncludes[key] = src;
        }

        /// <summary>
        /// 作为<controls:AfterScript>标签的底层支持
        /// 在所有程序脚本输出后再注册脚本链接
        /// </summary>
        /// <param name="src">脚本文件的连接URL</param>
        public void RegisterAfterScriptInclude(string src)
        {
            // Key and value are both the URL, which lets the render paths compare it against
            // regular include keys.
            afterScriptIncludes[src] = src;
        }

        /// <summary>
        /// 注册Web服务的脚本文件
        /// </summary>
        /// <param name="assemblyName">Web服务所在程序集的名称</param>
        /// <param name="typeName">Web服务的类名</param>
        public void RegiserWebServiceScriptInclude(string assemblyName, string typeName)
        {
            // Builds the web-service script URL; assembly "A" and type "T" give AppRootPath +
            // "A/T.ajax/js".
            RegisterScriptInclude(WebUtils.AppRootPath + assemblyName + "/" + typeName + ".ajax/js");
        }

        private void RegisterGalbeniaScripts()
        {
            //脚本框架基本脚本
            RegisterGalbeniaScriptResourceInclude("js/galbenia.js");
            RegisterGalbeniaScriptResourceInclude("js/controls.js");
            RegisterGalbeniaScriptResourceInclude("js/galbeniaEx.js");
            // The grid, extended controls and content scripts are registered only in resolve-cache
            // mode, where the body is not rendered with the page.
            if (Settings.GspxResolveCache)
            {
                RegisterGalbeniaScriptResourceInclude("js/grid.js");
                RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
                RegisterGalbeniaScriptResourceInclude("js/content.js");
            }
        }

        private void CheckRegisterOtherScriptInclude()
        {
            if (context.PageInfo.HasController && context.PageInfo.HasWebService)
            {
                // The controller script is keyed "__" plus the page ID, and its URL carries the
                // assembly version tag in the v query parameter.
                RegisterScriptInclude("__" + ID, context.PageInfo.WebMethodBasePath + "/js?v=" + ResourceHandler.GetAssemblyVersionTag(context.PageInfo.AssemblyName));
            }

            if (actionScriptPaths != null)
            {
                // Each action script path is registered either through the page's script resources
                // or through an assembly resolved by ParseActionScriptPath.
                foreach (string path in actionScriptPaths)
                {
                    string newPath;
                    string assemblyName;

                    if (!ParseActionScriptPath(path, out assemblyName, out newPath))
                    {
                        RegisterScriptResourceInclude(path);
                    }
                    else
                    {
                        RegisterScriptResourceInclude(newPath, assemblyName);
                    }
                }

                if (context.Request != null)
                {
                    // The TestJs query parameter is read only when the page has action scripts.
                    // Each comma-separated entry is registered from the root assembly with a
                    // version tag.
                    string testJs = context.Request.QueryString["TestJs"];

                    if (!string.IsNullOrEmpty(testJs))
                    {
                        string[] arr = ParseTestJs(testJs);

                        if (arr != null)
                        {
                            foreach (string path in arr)
                            {
                                RegisterScriptResourceInclude(PageInfo.RootAssemblyName, path);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a "short/rest" path through PathMap. With "ab" mapped to "Asm.Name",
        /// "ab/js/x.js" gives "js/x.js", the assembly "Asm.Name" and true. When there is no map, no
        /// slash after the first character, or no mapping, it returns false with the path
        /// unchanged.
        /// </summary>
        internal static bool ParseActionScriptPath(string path, out string newPath, out string assemblyName)
        {
            newPath = path;
            assemblyName = null;

            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;

            if (pathMap != null)
            {
                int pos = path.IndexOf('/');

                if (pos > 0)
                {
                    string shortName = newPath.Substring(0, pos);
                    assemblyName = (string)pathMap[shortName];

                    if (!string.IsNullOrEmpty(assemblyName))
                    {
                        newPath = newPath.Substring(pos + 1);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 获取资源文件的Web路径
        /// </summary>
        /// <param name="path">资源文件名称（及相对路径）</param>
        /// <returns>资源文件Web路径</returns>
        public string GetWebResourceUrl(string path)
        {
            return context.PageInfo.GetWebResourceUrl(path);
        }

        /// <summary>
        /// 获取Carpa.Web程序集资源文件的Web路径
        /// </summary>
        /// <param name="path">资源文件名称（及相对路径）</param>
        /// <returns>资源文件Web路径</returns>
        public string GetGalbeniaWebResourceUrl(string path)
        {
            // Appends the path to the Galbenia resource root, which is empty outside the web.
            return GalbeniaWebResourceRootPath + path;
        }

        /// <summary>
        /// 获取皮肤相关的资源文件的Web路径
        /// </summary>
        /// <param name="path">资源文件名称（及相对路径）</param>
        /// <returns>资源文件Web路径</returns>
        public string GetSkinResourceUrl(string path)
        {
            // Builds the URL from the current SkinName, so session and configured skins are
            // honoured.
            return GetGalbeniaWebResourceUrl(SkinBasePath + path);
        }

        internal string GetSkinResourceUrl(string skinName, string path)
        {
            // A null skin name falls back to the current skin.
            return GetGalbeniaWebResourceUrl((skinName != null ? GetSkinBasePath(skinName) : SkinBasePath) + path);
        }

        /// <summary>
        /// 注册页面对应的脚本文件
        /// 该脚本文件与CSGEN页面同目录
        /// </summary>
        /// <param name="path">脚本文件名称</param>
        public void RegisterScriptResourceInclude(string path)
        {
            // Resolves the path through the page's own script resources and registers it with the
            // URL as its key.
            RegisterScriptInclude(context.PageInfo.GetScriptResourceUrl(path));
        }

        /// <summary>
        /// 获取程序集脚本资源文件的Web路径
        /// </summary>
        /// <param name="assemblyName">程序集名称</param>
        /// <param name="path">资源文件名称（及相对路径）</param>
        /// <returns></returns>
        public void RegisterScriptResourceInclude(string assemblyName, string path)
        {
            // Registers with the assembly version tag by default.
            RegisterScriptResourceInclude(assemblyName, path, true);
        }

        public void RegisterScriptResourceInclude(string assemblyName, string path, bool useVersionTag)
        {
            RegisterScriptInclude(context.PageInfo.GetAssemblyScriptResourceUrl(assemblyName, path, useVersionTag));
        }

        internal void RegisterGalbeniaScriptResourceInclude(string path)
        {
            // On the web the script comes from the Galbenia.Web assembly resources with a version
            // tag. Otherwise the script resource root is just prefixed to the path.
            if (context.IsWeb)
            {
                RegisterScriptResourceInclude("Galbenia.Web", path, true);
            }
            else
            {
                RegisterScriptInclude(this.GalbeniaScriptResourceRootPath + path);
            }
        }

        /// <summary>
        /// The list is created on first use, so a null styleBlocks means no block was ever added.
        /// </summary>
        internal void AddStyleBlock(string style)
        {
            if (styleBlocks == null)
            {
                styleBlocks = new List<string>();
            }

            styleBlocks.Add(style);
        }

        /// <summary>
        /// The list is created on first use. A non-null list makes the page emit a script element
        /// even without init scripts.
        /// </summary>
        internal void AddScriptBlock(string script)
        {
            if (scriptBlocks == null)
            {
                scriptBlocks = new List<string>();
            }

            scriptBlocks.Add(script);
        }

        /// <summary>
        /// 添加脚本片段
        /// </summary>
        /// <param name="script">js脚本逻辑，该段逻辑中应分行，并且每行都已分号结尾</param>
        public void AddInitScript(string script)
        {
            // Scripts are emitted inside the init function after the action is created and before
            // the form settings, in the order added.
            initScripts.Add(script);
        }

        internal void AddPagePartInitScript(string script)
        {
            // String concatenation leaves the field null until the first part arrives and appends
            // later parts in render order.
            pagePartInitScripts += script;
        }

        private void AddPagePart(string id)
        {
            if (pagePartIDs == null)
            {
                pagePartIDs = new List<string>();
            }

            pagePartIDs.Add(id);
        }

        /// <summary>
        /// 页面标题
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// 网站图标
        /// </summary>
        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        internal CssStyleCollection Style
        {
            get
            {
                return style;
            }
        }

        /// <summary>
        /// 页顶端页边距数量。
        /// </summary>
        public string Margin
        {
            get
            {
                return style.Margin;
            }

            set
            {
                style.Margin = value;
            }
        }

        /// <summary>
        /// 指示是否全窗口显示
        /// 注意，当页面为自动窗体子页面时，无法直接设置该属性，请参考WindowsControlHelper类
        /// </summary>
        public bool FullWindow
        {
            get
            {
                return fullWindow;
            }
            set
            {
                // Setting the value also marks it as explicitly set, so set_fullWindow is emitted
                // even for false.
                setFull = true;
                fullWindow = value;
            }
        }

        /// <summary>
        /// 指示是否允许调整窗口大小
        /// 注意，当页面为自动窗体子页面时，无法直接设置该属性，请参考WindowsControlHelper类
        /// </summary>
        public bool AllowResize
        {
            get
            {
                return allowResize;
            }
            set
            {
                // Setting the value marks it as explicitly set, so set_allowResize is emitted even
                // for false.
                setResize = true;
                allowResize = value;
            }
        }

        /// <summary>
        /// 允许窗口调整的最小宽度（当允许调整窗口大小时有效）
        /// 注意，当页面为自动窗体子页面时，无法直接设置该属性，请参考WindowsControlHelper类
        /// </summary>
        public int MinWidth
        {
            get
            {
                return minWidth;
            }
            set
            {
                minWidth = value;
            }
        }

        /// <summary>
        /// 允许窗口调整的最小高度（当允许调整窗口大小时有效）
        /// 注意，当页面为自动窗体子页面时，无法直接设置该属性，请参考WindowsControlHelper类
        /// </summary>
        public int MinHeight
        {
            get
            {
                return minHeight;
            }
            set
            {
                minHeight = value;
            }
        }

        /// <summary>
        /// 附加页面样式，最终输出的页面<body>中的样式
        /// </summary>
        public string CssStyle
        {
            get
            {
                return style.AdditionalValue;
            }
            set
            {
                style.AdditionalValue = value;
            }
        }

        /// <summary>
        /// 附加页面样式，最终输出的页面<body>中的样式
        /// </summary>
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
            }
        }

        /// <summary>
        /// 该页面使用的数据源
        /// </summary>
        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // A DataTable is reduced to its first row and a DataRow is converted, both through
                // DbHelper. Any other value is stored as given.
                if (value is DataTable)
                {
                    dataSource = DbHelper.DataTableFirstRowToObject((DataTable)value);
                }
                else if (value is DataRow)
                {
                    dataSource = DbHelper.DataRowToObject((DataRow)value);
                }
                else
                {
                    dataSource = value;
                }
            }
        }

        /// <summary>
        /// 表示附加信息的自由对象
        /// </summary>
        public object Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// 指定页面对应的后端事件对象类型
        /// 可以使用“类型.程序集名”的通用格式，也可以使用简短名称
        /// </summary>
        public string ActionType
        {
            get
            {
                return actionType;
            }

            set
            {
                actionType = value;
            }
        }

        /// <summary>
        /// 页面加载成功后发生的事件
        /// </summary>
        public string OnLoaded
        {
            get
            {
                return onLoaded;
            }

            set
            {
                onLoaded = value;
            }
        }

        /// <summary>
        /// 页面大小发生变化后发生的事件
        /// </summary>
        public string OnResize
        {
            get
            {
                return onResize;
            }

            set
            {
                onResize = value;
            }
        }

        /// <summary>
        /// 页面关闭（在调用Form.close方法时被触发）发生的事件
        /// </summary>
        public string OnClose
        {
            get
            {
                return onClose;
            }

            set
            {
                onClose = value;
            }
        }

        /// <summary>
        /// 页面使活动时，引发的事件
        /// </summary>
        public string OnActive
        {
            get
            {
                return onActive;
            }

            set
            {
                onActive = value;
            }
        }

        /// <summary>
        /// 页面被隐藏时，引发的事件
        /// </summary>
        public string OnDeactive
        {
            get
            {
                return onDeactive;
            }

            set
            {
                onDeactive = value;
            }
        }

        /// <summary>
        /// 指定该页面兼有<controls:CloseButton>标签功能时的参数
        /// 请参考CloseButtonTag的说明
        /// </summary>
        public string CloseButton
        {
            get
            {
                return closeButton;
            }

            set
            {
                closeButton = value;
            }
        }

        /// <summary>
        /// 在页面打开、关闭，或切换时发生的事件
        /// </summary>
        public string OnChange
        {
            get
            {
                return onChange;
            }

            set
            {
                onChange = value;
            }
        }

        /// <summary>
        /// 页面水平对齐方式
        /// 该属性在异步非重新加载脚本并且提交方式下有效
        /// </summary>
        public HAlign HAlign
        {
            get
            {
                return hAlign;
            }

            set
            {
                hAlign = value;
            }
        }

        /// <summary>
        /// 页面垂直对齐方式
        /// </summary>
        public VAlign VAlign
        {
            get
            {
                return vAlign;
            }

            set
            {
                vAlign = value;
            }
        }

        /// <summary>
        /// 指定页面活动时默认活动的对象
        /// </summary>
        public string ActiveControl
        {
            get
            {
                return activeControl;
            }

            set
            {
                activeControl = value;
            }
        }

        internal NameValueCollection Metas
        {
            get
            {
                if (metas == null)
                {
                    metas = new NameValueCollection();
                }

                return metas;
            }
        }

        public JavaScriptSerializer Serializer
        {
            get
            {
                // Created on first use and reused for every serialization on this page; validation
                // rendering reads the field directly.
                if (serializer == null)
                {
                    serializer = JavaScriptSerializer.CreateInstance();
                }

                return serializer;
            }
        }

        /// <summary>
        /// 该对象实例的唯一标识
        /// </summary>
        public string ID
        {
            get
            {
                // Computed once from the controller name plus the request postfix, so the same
                // page opened with different parameters gets a different ID. Outside the web the
                // ID is always "test".
                if (id == null)
                {
                    string postfix = GetPostfix();
                    id = this.GetPageID(this.context.PageInfo.GspxControllerName + postfix);
                }
                return id;
            }
        }

        /// <summary>
        /// 当前页面对应的配置信息的键值，调用者可以使用其他值重新设置键值
        /// </summary>
        public int ConfigID
        {
            // Read when the init script and ConfigGUID are built; set it before ConfigGUID is
            // first read, since that value is cached.
            get;
            set;
        }

        internal string ConfigGUID
        {
            get
            {
                if (configGUID != null)
                {
                    return configGUID;
                }
                // Cached on first read. InternalID "abc" with ConfigID 3 gives "abc_3", and a
                // later change to ConfigID does not change it.
                configGUID = string.Format("{0}_{1}", this.InternalID, this.ConfigID);
                return configGUID;
            }
        }

        internal string InternalID
        {
            get
            {
                if (internalId != null)
                {
                    return internalId;
                }
                // A controller with a configured ID creator supplies the ID, then the creator
                // alone. If neither yields a value, the hash of the controller name without any
                // postfix is used.
                Controller controller = this.Context.PageInfo.Controller;
                if (controller != null && Settings.IConfigIdCreator != null)
                {
                    internalId = controller.InitConfigId(this.context.PageInfo.GspxControllerName, this.GetPostfix());
                }
                else if (Settings.IConfigIdCreator != null)
                {
                    internalId = Settings.IConfigIdCreator.GetId(this.context.PageInfo.GspxControllerName, this.GetPostfix());
                }
                if (string.IsNullOrEmpty(internalId))
                {
                    internalId = this.GetPageID(this.context.PageInfo.GspxControllerName);
                }
                return internalId;
            }
        }

        /// <summary>
        /// Builds a request suffix once and caches it when non-empty. Request parameters given to
        /// the context are turned into a query string; otherwise the raw query string and posted
        /// form text are concatenated. A non-empty result gets a leading '?', so "a=1" becomes
        /// "?a=1".
        /// </summary>
        private string GetPostfix()
        {
            if (!string.IsNullOrEmpty(_postfix))
            {
                return _postfix;
            }
            if (context.Request == null)
            {
                // Without a request the result is null and is not cached, so the next call checks
                // again.
                return null;
            }
            IDictionary<string, object> requestParams = context.RequestParams;
            if (requestParams != null)
            {
                //作为带参数的渲染
                this._postfix = InternalUtils.DictionaryToQueryString(requestParams);
            }
            else
            {
                this._postfix = context.Request.QueryString.ToString() + context.Request.Form.ToString();
            }

            if (!string.IsNullOrEmpty(_postfix))
            {
                _postfix = '?' + _postfix;
            }

            return _postfix;
        }

        /// <summary>
        /// Hashes the string with StringUtils.GetHashCode on the web and returns the fixed "test"
        /// elsewhere.
        /// </summary>
        private string GetPageID(string str)
        {
            if (!context.IsWeb)
            {
                return "test";
            }
            return StringUtils.GetHashCode(str);
        }
        internal Dictionary<string, Type> ValidationTypes
        {
            get
            {
                return validationTypes;
            }
        }

        /// <summary>
        /// Registers a control under an ID that ValidateID accepts. A second control with the same
        /// ID throws, naming the first one's element location or, failing that, its type name.
        /// </summary>
        protected internal void AddControl(string id, ScriptControl control)
        {
            ValidateID(id);

            ScriptControl existing = (ScriptControl)controls[id];

            if (existing != null)
            {
                throw new ScriptException(string.Format("ID“{0}”已经被“{1}”使用", id,
                    (existing.Location != null) ? (object)existing.Location.ElementInfo : existing.GetType().Name));
            }

            controls[id] = control;
        }

        /// <summary>
        /// Rejects null or empty IDs with ArgumentNullException and any disallowed character with
        /// ScriptException. "_name1" passes, while "1name" fails on its first character and "a-b"
        /// fails on '-'.
        /// </summary>
        private static void ValidateID(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            for (int i = 0; i < id.Length; i++)
            {
                char ch = id[i];

                bool isValid = (i == 0) ? IsValidIDFirstChar(ch) : IsValidIDChar(ch);

                if (!isValid)
                {
                    throw new ScriptException(string.Format("ID“{0}”中不能包含字符“{1}”", id, ch));
                }
            }
        }

        /// <summary>
        /// The first character may be an ASCII letter, an underscore, or a character inside the
        /// fixed code-point range given here.
        /// </summary>
        private static bool IsValidIDFirstChar(char ch)
        {
            if ((ch >= 'a' && ch <= 'z') || ch == '_' || (ch >= 'A' && ch <= 'Z') || (ch >= (char)0x554A && ch <= (char)0x5EA7))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Later characters may also be ASCII digits.
        /// </summary>
        private static bool IsValidIDChar(char ch)
        {
            if (IsValidIDFirstChar(ch))
            {
                return true;
            }

            if (ch >= '0' && ch <= '9')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// SysUI资源目录地址
        /// </summary>
        public static string SysUIRootPath
        {
            get
            {
                // Built from the application root path, so it follows the virtual directory the
                // application runs under.
                return WebUtils.AppRootPath + "_Sys/UI/";
            }
        }
    }
}
