using System;
using System.Collections;
using System.Reflection;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Handlers;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Where a page's script, controller and resources are. A script path whose first folder is
    /// in the pathMap (_Sys is Galbenia.Web) is a resource embedded in the mapped assembly;
    /// any other is a file of the site, with its controller in the pages assembly. The
    /// controller is the class named AssemblyName + "." + the path without extension, '/' as '.'.
    /// </summary>
    public partial class PageInfo
    {
        private readonly string scriptPath;
        private readonly string assemblyName;
        private readonly string rootPath;
        private readonly string innerPath;
        private readonly bool isEmbedded;
        private readonly string gspxControllerName;
        private Type controllerType;
        private bool controllerTypeFound;
        private Controller controller;

        public PageInfo(string scriptPath)
        {
            if (scriptPath.StartsWith("~/"))
            {
                scriptPath = scriptPath.Substring(2);
            }
            this.scriptPath = scriptPath.TrimStart('/');
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            int slash = this.scriptPath.IndexOf('/');
            string mapped = slash > 0 ? MapPath(pathMap, this.scriptPath.Substring(0, slash)) : null;
            if (mapped != null)
            {
                isEmbedded = true;
                assemblyName = mapped;
                rootPath = this.scriptPath.Substring(0, slash + 1);
                innerPath = this.scriptPath.Substring(slash + 1);
            }
            else
            {
                assemblyName = RootAssemblyName;
                rootPath = string.Empty;
                innerPath = this.scriptPath;
            }
            int dot = innerPath.LastIndexOf('.');
            gspxControllerName = (dot > innerPath.LastIndexOf('/') && dot > 0 ? innerPath.Substring(0, dot) : innerPath).Replace('/', '.');
        }

        private static string MapPath(Hashtable pathMap, string folder)
        {
            if (pathMap != null && pathMap[folder] != null)
            {
                return (string)pathMap[folder];
            }
            return folder == "_Sys" ? "Galbenia.Web" : null;
        }

        /// <summary>The assembly of the site's controllers (pages assembly="..." of the galbenia.web section).</summary>
        public static string RootAssemblyName
        {
            get { return GalbeniaWebSection.ApplicationSettings.PagesAssembly; }
        }

        /// <summary>The script's path under the application root, e.g. "Orders/List.gspx" or "_Sys/Admin/SqlMonitor.gspx".</summary>
        public string ScriptPath { get { return scriptPath; } }

        /// <summary>The path under the mapped folder (the whole path for a file of the site).</summary>
        public string InnerPath { get { return innerPath; } }

        public bool IsEmbedded { get { return isEmbedded; } }

        public string AssemblyName { get { return assemblyName; } }

        /// <summary>"_Sys/" for a mapped page, else empty.</summary>
        public string RootPath { get { return rootPath; } }

        /// <summary>The path without extension, '/' as '.', e.g. "Admin.SqlMonitor".</summary>
        public string GspxControllerName { get { return gspxControllerName; } }

        public string ControllerName
        {
            get { return string.IsNullOrEmpty(assemblyName) ? gspxControllerName : assemblyName + "." + gspxControllerName; }
        }

        public Type ControllerType
        {
            get
            {
                if (!controllerTypeFound)
                {
                    Assembly assembly = string.IsNullOrEmpty(assemblyName) ? null : ResourceHandler.GetAssembly(assemblyName);
                    Type type = assembly != null ? assembly.GetType(ControllerName, false, true) : null;
                    controllerType = type != null && typeof(Controller).IsAssignableFrom(type) ? type : null;
                    controllerTypeFound = true;
                }
                return controllerType;
            }
        }

        public bool HasController { get { return ControllerType != null; } }

        /// <summary>The page's controller, made once for this request; null when the page has none.</summary>
        public Controller Controller
        {
            get
            {
                if (controller == null && HasController)
                {
                    controller = (Controller)Activator.CreateInstance(ControllerType);
                }
                return controller;
            }
        }

        /// <summary>Whether the controller has web methods ([WebMethod]) the page's script can call.</summary>
        public bool HasWebService
        {
            get
            {
                if (!HasController)
                {
                    return false;
                }
                foreach (MethodInfo method in ControllerType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                {
                    if (method.IsDefined(typeof(WebMethodAttribute), true))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string WebMethodBasePath
        {
            get { return WebUtils.AppRootPath + assemblyName + "/" + ControllerName + ".ajax"; }
        }

        /// <summary>URL of the folder the script is in.</summary>
        public string BaseUrl
        {
            get { return WebUtils.AppRootPath + scriptPath.Substring(0, scriptPath.LastIndexOf('/') + 1); }
        }

        /// <summary>URL of a file beside the script (embedded ones through the resource handler); null gives the folder.</summary>
        public string GetWebResourceUrl(string path)
        {
            string folder = innerPath.Substring(0, innerPath.LastIndexOf('/') + 1);
            return (isEmbedded ? GetAssemblyWebResourceRootPath(assemblyName, true) + folder : BaseUrl) + path;
        }

        public string GetScriptResourceUrl(string path)
        {
            return GetWebResourceUrl(path) + (isEmbedded ? "?v=" + ResourceHandler.GetAssemblyVersionTag(assemblyName) : null);
        }

        public string GetGalbeniaWebResourceUrl(string path)
        {
            return GetAssemblyWebResourceRootPath("Galbenia.Web", true) + path;
        }

        public string GetAssemblyScriptResourceUrl(string assemblyName, string path, bool useVersionTag)
        {
            return GetAssemblyWebResourceRootPath(assemblyName, false) + path
                + (useVersionTag ? "?v=" + ResourceHandler.GetAssemblyVersionTag(assemblyName) : null);
        }

        /// <summary>
        /// Root URL of an assembly's embedded files: /{assembly}/, served by the resource handler;
        /// the pages assembly's files are the site's own, at its root. Scripts and other files
        /// share the root.
        /// </summary>
        public static string GetAssemblyWebResourceRootPath(string assemblyName, bool isWebResource)
        {
            if (!string.IsNullOrEmpty(assemblyName) && assemblyName == RootAssemblyName)
            {
                return WebUtils.AppRootPath;
            }
            return WebUtils.AppRootPath + assemblyName + "/";
        }
    }
}
