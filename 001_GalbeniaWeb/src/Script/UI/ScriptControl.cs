using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A tag with a client-side object: its script properties and events go into the page's init
    /// script as <c>$create("Namespace.Type", "clientId", {properties}, {events});</c>.
    /// </summary>
    public abstract class ScriptControl : Tag
    {
        private string id;
        private string autoId;
        private string cssClass;
        private PageTag page;
        private readonly CssStyleCollection style = new CssStyleCollection();
        private IHashObject scriptProperties;
        private Dictionary<string, string> scriptEvents;
        private EventHandlerList serverEvents;
        private bool needClientScript = true;

        /// <summary>
        /// Registers the ID with the page (an ID used twice is refused), then the init script.
        /// </summary>
        public override void DoTag(HtmlTextWriter writer)
        {
            RegisterID();
            if (HasClientObject)
            {
                RegisterInitScript(writer);
            }
        }

        /// <summary>Whether the init script is registered: client script wanted and a client type named.</summary>
        internal bool HasClientObject
        {
            get { return NeedClientScript && GetScriptTypeName() != null; }
        }

        protected void RegisterID()
        {
            if (!string.IsNullOrEmpty(id))
            {
                Page.AddControl(id, this);
            }
        }

        /// <summary>The ID given on the page.</summary>
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>The page-level ID: the one given, else empty.</summary>
        public string InternalID
        {
            get { return id; }
        }

        /// <summary>The page-unique number-suffixed name used when no ID is given.</summary>
        protected string GetID()
        {
            if (autoId == null)
            {
                autoId = Page.GetControlID(GetScriptTypeName() ?? GetType().Name);
            }
            return autoId;
        }

        public virtual string ClientID
        {
            get { return Page.GetControlClientID(string.IsNullOrEmpty(id) ? GetID() : id); }
        }

        /// <summary>Stable key of the control for its stored settings: page and control ID.</summary>
        public string GUID
        {
            get { return Page.InternalID + "$" + (string.IsNullOrEmpty(id) ? GetID() : id); }
        }

        public PageTag Page
        {
            get
            {
                if (page == null)
                {
                    page = (PageTag)FindAncestorWithType(typeof(PageTag)) ?? (Root as PageTag) ?? (context != null ? context.RootTag as PageTag : null);
                    if (page == null)
                    {
                        throw new ScriptTagException(GetType().Name + " 必须放在 <Page> 标签内");
                    }
                }
                return page;
            }
        }

        public CssStyleCollection Style
        {
            get { return style; }
        }

        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        public bool Visible
        {
            get { return style.Visible; }
            set { style.Visible = value; }
        }

        /// <summary>Whether the control registers a client object.</summary>
        public bool NeedClientScript
        {
            get { return needClientScript; }
            set { needClientScript = value; }
        }

        protected EventHandlerList ServerEvents
        {
            get
            {
                if (serverEvents == null) serverEvents = new EventHandlerList();
                return serverEvents;
            }
        }

        protected bool HasServerEvents()
        {
            return serverEvents != null;
        }

        /// <summary>The client type's name; null means the control has no client object.</summary>
        protected virtual string GetScriptTypeName()
        {
            return null;
        }

        protected virtual string GetScriptNamespace()
        {
            return "Sys.UI";
        }

        /// <summary>Adds the script properties and events; overrides call the base first.</summary>
        protected virtual void InitScript()
        {
        }

        /// <summary>Adds the entries of the create parameters other than properties and events.</summary>
        protected virtual void GetOtherParams(IHashObject answer)
        {
        }

        protected void AddScriptProperty(string name, object value)
        {
            if (value != null)
            {
                if (scriptProperties == null) scriptProperties = new HashObject();
                scriptProperties[name] = value;
            }
        }

        /// <summary>The property is sent only when it differs from the client's default.</summary>
        protected void AddScriptProperty<T>(string name, T value, T defaultValue)
        {
            if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
            {
                AddScriptProperty(name, value);
            }
        }

        protected void AddScriptProperty(string name, object value, object defaultValue)
        {
            if (!Equals(value, defaultValue))
            {
                AddScriptProperty(name, value);
            }
        }

        /// <summary>The handler is script text, resolved through the page's action (see PageTag.GetScriptEvent).</summary>
        protected void AddScriptEvent(string name, string handler)
        {
            if (!string.IsNullOrEmpty(handler))
            {
                if (scriptEvents == null) scriptEvents = new Dictionary<string, string>();
                scriptEvents[name] = Page.GetScriptEvent(handler);
            }
        }

        /// <summary>type, properties, events (as script text) and the other params, for a client that creates the control itself.</summary>
        public IHashObject GetCreateParams()
        {
            var answer = new HashObject();
            answer["type"] = GetScriptNamespace() + "." + GetScriptTypeName();
            CollectScript();
            answer["properties"] = scriptProperties;
            answer["events"] = scriptEvents;
            GetOtherParams(answer);
            scriptProperties = null;
            scriptEvents = null;
            return answer;
        }

        /// <summary>Runs InitScript over what was added before it (a data control adds its events after its own InitScript).</summary>
        private void CollectScript()
        {
            if (scriptProperties == null) scriptProperties = new HashObject();
            if (scriptEvents == null) scriptEvents = new Dictionary<string, string>();
            InitScript();
        }

        public virtual void RegisterInitScript(HtmlTextWriter writer)
        {
            RegisterInitScript(string.IsNullOrEmpty(id) ? GetID() : id, null);
        }

        /// <summary>Adds <c>$create(...)</c> for the control to the page; afterScript follows it.</summary>
        protected void RegisterInitScript(string id, string afterScript)
        {
            CollectScript();
            JavaScriptSerializer serializer = Page.Serializer;
            var script = new StringBuilder();
            script.Append("$create(\"").Append(GetScriptNamespace()).Append('.').Append(GetScriptTypeName()).Append("\", ");
            serializer.Serialize(Page.GetControlClientID(id), script);
            script.Append(", ");
            serializer.Serialize(scriptProperties, script);
            script.Append(", {");
            bool first = true;
            foreach (KeyValuePair<string, string> e in scriptEvents)
            {
                if (!first) script.Append(", ");
                first = false;
                serializer.Serialize(e.Key, script);
                script.Append(": ").Append(e.Value);
            }
            script.Append("});");
            if (!string.IsNullOrEmpty(afterScript))
            {
                script.Append(afterScript);
            }
            scriptProperties = null;
            scriptEvents = null;
            Page.AddInitScript(script.ToString());
        }

        /// <summary>Renders the markup only; the caller registers the script later.</summary>
        public void RenderTagWithoutScript(HtmlTextWriter writer)
        {
            bool need = needClientScript;
            needClientScript = false;
            try
            {
                DoTag(writer);
            }
            finally
            {
                needClientScript = need;
            }
        }
    }
}
