/*
 * Caches loaded assemblies and resolved types in synchronized hash tables, so each reflection
 * lookup by name runs once. Each getter first checks without locking, then locks and checks again
 * before loading. Concurrent callers asking for the same name therefore load it once and all get
 * the cached object. A failed load throws and leaves nothing in the cache.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Galbenia.Web.Script.UI
{
    // 解决简单的反射对象加载问题（实例生成另行解决）
    internal static class AssemblyManager
    {
        private readonly static Hashtable assemblyCache = Hashtable.Synchronized(new Hashtable());
        private readonly static Hashtable typeCache = Hashtable.Synchronized(new Hashtable());

        internal static Assembly GetAssembly(string assemblyName)
        {
            Assembly assembly = (Assembly)assemblyCache[assemblyName];

            if (assembly == null)
            {
                lock (assemblyCache)
                {
                    assembly = (Assembly)assemblyCache[assemblyName];
                    if (assembly == null)
                    {
                        assembly = Assembly.Load(assemblyName);
                        assemblyCache[assemblyName] = assembly;
                    }
                }
            }

            return assembly;
        }

        internal static Type GetType(Assembly assembly, string typeName)
        {
            // The type cache is keyed by the type name alone; the assembly argument is consulted
            // only on a miss.
            Type type = (Type)typeCache[typeName];

            if (type == null)
            {
                lock (typeCache)
                {
                    type = (Type)typeCache[typeName];
                    if (type == null)
                    {
                        // Passing true makes a missing type throw TypeLoadException instead of
                        // returning null, so a null is never cached.
                        type = assembly.GetType(typeName, true);
                        typeCache[typeName] = type;
                    }
                }
            }

            return type;
        }
    }
}
