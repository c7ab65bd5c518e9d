/*
 * Looks up skins held as embedded resources in loaded assemblies other than its own, and caches
 * each answer by skin name, ignoring case. TryGetSkin checks the cache under a lock and calls
 * FindSkin on a miss. A null result is cached too, so a missing skin is searched for only once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Finds skins outside Galbenia.Web: an assembly whose resources hold
    /// skins/&lt;name&gt;/skin.css supplies that skin. Galbenia.Web's own skins need no entry.
    /// </summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, SkinInfo> skins = new Dictionary<string, SkinInfo>(StringComparer.OrdinalIgnoreCase);

        public static bool TryGetSkin(string skinName, out SkinInfo skin)
        {
            skin = null;
            if (string.IsNullOrEmpty(skinName))
            {
                return false;
            }
            lock (skins)
            {
                if (!skins.TryGetValue(skinName, out skin))
                {
                    skin = FindSkin(skinName);
                    // Because null is cached, an assembly loaded after the first miss is never
                    // searched for that name.
                    skins[skinName] = skin;
                }
            }
            return skin != null;
        }

        private static SkinInfo FindSkin(string skinName)
        {
            Assembly own = typeof(ThemeManager).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies are skipped before their resources are listed.
                if (assembly == own || assembly.IsDynamic)
                {
                    continue;
                }
                // For assembly Foo and skin dark, this looks for the resource
                // Foo.skins.dark.skin.css.
                string resource = assembly.GetName().Name + ".skins." + skinName + ".skin.css";
                string[] names;
                try
                {
                    names = assembly.GetManifestResourceNames();
                }
                catch (NotSupportedException)
                {
                    continue;
                }
                if (Array.IndexOf(names, resource) >= 0)
                {
                    return new SkinInfo(assembly, "skins/" + skinName + "/");
                }
            }
            return null;
        }
    }
}
