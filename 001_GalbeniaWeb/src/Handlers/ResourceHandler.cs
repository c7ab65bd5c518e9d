using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Galbenia.Logging;
using Galbenia.Web.Configuration;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// Files embedded in assemblies (js, css, images, _Sys pages): resource name is the
    /// assembly's resource path (its name unless configured) + "." + the path with '/' as '.'.
    /// </summary>
    public static partial class ResourceHandler
    {
        private static readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> versionTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Loads the assembly ahead of its first request; one that doesn't exist is logged and skipped.</summary>
        public static void PreloadAssembly(string assemblyName)
        {
            if (GetAssembly(assemblyName) == null)
            {
                Log.Info("资源程序集 " + assemblyName + " 不存在，已跳过");
            }
        }

        /// <summary>The loaded assembly of the name, or null when there is none.</summary>
        public static Assembly GetAssembly(string assemblyName)
        {
            lock (assemblies)
            {
                Assembly assembly;
                if (assemblies.TryGetValue(assemblyName, out assembly))
                {
                    return assembly;
                }
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (string.Equals(loaded.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                    {
                        assembly = loaded;
                        break;
                    }
                }
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.Load(assemblyName);
                    }
                    catch (IOException)
                    {
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
                assemblies[assemblyName] = assembly;
                return assembly;
            }
        }

        public static string GetResourceName(string assemblyName, string path)
        {
            Hashtable resourcePaths = GalbeniaWebSection.ApplicationSettings.AssemblyResourcePaths;
            string prefix = resourcePaths != null ? (string)resourcePaths[assemblyName] : null;
            return (string.IsNullOrEmpty(prefix) ? assemblyName : prefix) + "." + path.TrimStart('/').Replace('/', '.');
        }

        /// <summary>The embedded file's content, or null when the assembly or file doesn't exist.</summary>
        public static Stream GetResourceStream(string assemblyName, string path)
        {
            Assembly assembly = GetAssembly(assemblyName);
            return assembly != null ? assembly.GetManifestResourceStream(GetResourceName(assemblyName, path)) : null;
        }

        /// <summary>Changes when the assembly file changes, so URLs carrying it (?v=) miss old cached copies.</summary>
        public static string GetAssemblyVersionTag(string assemblyName)
        {
            lock (versionTags)
            {
                string tag;
                if (!versionTags.TryGetValue(assemblyName, out tag))
                {
                    Assembly assembly = GetAssembly(assemblyName);
                    tag = assembly != null && !string.IsNullOrEmpty(assembly.Location)
                        ? File.GetLastWriteTimeUtc(assembly.Location).Ticks.ToString("x")
                        : "0";
                    versionTags[assemblyName] = tag;
                }
                return tag;
            }
        }
    }
}
