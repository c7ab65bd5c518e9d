using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// One run of a script: its variables (the page's Context[...]), the HTTP request when there
    /// is one, the page's PageInfo and the tags being run.
    /// </summary>
    public partial class ScriptContext
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Stack<Tag> tags = new Stack<Tag>();
        private readonly HttpContext httpContext;
        private readonly PageInfo pageInfo;
        private Dictionary<string, object> validationRules;
        private HttpBrowserInfo browser;

        public ScriptContext(HttpContext httpContext, PageInfo pageInfo)
        {
            this.httpContext = httpContext;
            this.pageInfo = pageInfo;
            PageStage = PageStage.RunPage;
        }

        /// <summary>A variable; a missing one reads as null.</summary>
        public object this[string name]
        {
            get
            {
                object value;
                return variables.TryGetValue(name, out value) ? value : null;
            }
            set { variables[name] = value; }
        }

        public void RemoveVariable(string name)
        {
            variables.Remove(name);
        }

        public HttpContext HttpContext { get { return httpContext; } }

        public bool IsWeb { get { return httpContext != null; } }

        public HttpRequest Request { get { return httpContext != null ? httpContext.Request : null; } }

        public HttpResponse Response { get { return httpContext != null ? httpContext.Response : null; } }

        public HttpSessionState Session { get { return httpContext != null ? httpContext.Session : null; } }

        public PageInfo PageInfo { get { return pageInfo; } }

        public PageStage PageStage { get; set; }

        /// <summary>The tag the script started with (the page).</summary>
        public Tag RootTag { get; set; }

        /// <summary>Parameters a page part was run with; null for a page requested by URL.</summary>
        public IDictionary<string, object> RequestParams { get; set; }

        /// <summary>
        /// A page loaded into an open page by the client script, which sends the header
        /// X-Galbenia-Async: true, rather than opened by the browser.
        /// </summary>
        public bool IsAsyncRequest
        {
            get
            {
                HttpRequest request = Request;
                return request != null && string.Equals(request.Headers["X-Galbenia-Async"], "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public HttpBrowserInfo Browser
        {
            get { return browser ?? (browser = new HttpBrowserInfo(Request)); }
        }

        /// <summary>Validation rules of the page's controls: target id to a Type or a ValidationRule.</summary>
        public IDictionary<string, object> ValidationRules
        {
            get { return validationRules ?? (validationRules = new Dictionary<string, object>()); }
        }

        /// <summary>"~/x" becomes x under the application's root; other URLs stay as they are.</summary>
        public string ConvertUrl(string url)
        {
            if (url != null && url.StartsWith("~/"))
            {
                return (IsWeb ? WebUtils.AppRootPath : string.Empty) + url.Substring(2);
            }
            return url;
        }

        /// <summary>The tag whose body is running, the parent of the next tag made.</summary>
        public Tag CurrentTag
        {
            get { return tags.Count > 0 ? tags.Peek() : null; }
        }

        internal void PushTag(Tag tag)
        {
            tags.Push(tag);
        }

        internal void PopTag()
        {
            tags.Pop();
        }
    }
}
