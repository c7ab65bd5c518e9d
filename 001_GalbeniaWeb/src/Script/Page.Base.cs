using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Ajax.Serialization;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page's controller: made for each request of its script, given the script's context, then
    /// Initialize fills the variables (Context[...]) the script shows.
    /// </summary>
    public partial class Page : Controller
    {
        private ScriptContext context;

        public ScriptContext Context
        {
            get { return context; }
            internal set { context = value; }
        }

        public HttpRequest Request
        {
            get { return context != null ? context.Request : null; }
        }

        /// <summary>Called before the script runs.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Takes the parameters the page was run with; Page&lt;T&gt; converts them to T.</summary>
        public virtual void SetPageParams(IDictionary<string, object> pageParams)
        {
        }

        protected T ConvertToType<T>(IDictionary<string, object> values)
        {
            return (T)ObjectConverter.ConvertObjectToType(values, typeof(T), JavaScriptSerializer.CreateInstance(), null);
        }

        /// <summary>URL of a file embedded in the assembly (or of the site, for the pages' own assembly).</summary>
        public static string GetWebResourceUrl(string assemblyName, string path)
        {
            return PageInfo.GetAssemblyWebResourceRootPath(assemblyName, true) + path;
        }
    }
}
