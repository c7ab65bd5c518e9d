using System;
using System.Collections;
using System.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// The framework's HTTP module (registered in web.config): each request starts with
    /// ApplicationContext.InitCallContext, and a request for /{assembly}/{path} of an assembly
    /// that serves embedded files (Galbenia.Web, the configured assemblies and pathMap targets)
    /// goes to the resource handler.
    /// </summary>
    public class GalbeniaModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            Platform.Init();
            application.BeginRequest += OnBeginRequest;
        }

        public void Dispose()
        {
        }

        private static void OnBeginRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            ApplicationContext.InitCallContext(context);
            string path = context.Request.AppRelativeCurrentExecutionFilePath.Substring(2);
            int slash = path.IndexOf('/');
            if (slash > 0 && path.IndexOf(".ajax", StringComparison.OrdinalIgnoreCase) < 0)
            {
                string assemblyName = path.Substring(0, slash);
                if (IsResourceAssembly(assemblyName))
                {
                    context.RemapHandler(new ResourceHttpHandler(assemblyName, path.Substring(slash + 1)));
                }
            }
        }

        private static bool IsResourceAssembly(string name)
        {
            if (name == "Galbenia.Web")
            {
                return true;
            }
            Hashtable resourcePaths = GalbeniaWebSection.ApplicationSettings.AssemblyResourcePaths;
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            return (resourcePaths != null && resourcePaths.ContainsKey(name)) || (pathMap != null && pathMap.ContainsValue(name));
        }
    }
}
