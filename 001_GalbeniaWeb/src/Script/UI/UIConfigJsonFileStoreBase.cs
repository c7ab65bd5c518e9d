/*
 * Maps a settings kind, an optional menu id, a user scope and a config id to a JSON file path
 * under the application's base directory, and reads or writes that file with Json.NET in UTF-8.
 * Every path part except the kind passes through SafeName, which turns invalid file-name
 * characters into underscores. A missing file reads as null.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// UI settings kept as JSON files under the site's data/UIConfig folder, one per kind
    /// (grid, form, panel, ...), user scope and config id.
    /// </summary>
    public class UIConfigJsonFileStoreBase
    {
        /// <summary>
        /// data/UIConfig/&lt;kind&gt;/[&lt;menuId&gt;/]&lt;scope or _all&gt;/&lt;configId&gt;.json; configKey is
        /// "&lt;kind&gt;_&lt;configId&gt;".
        /// </summary>
        public static string GetConfigFilename(string cFormOrGrid, string menuId, string scope, string configId, out string configKey)
        {
            configKey = cFormOrGrid + "_" + configId;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "UIConfig", cFormOrGrid);
            if (!string.IsNullOrEmpty(menuId))
            {
                path = Path.Combine(path, SafeName(menuId));
            }
            // An empty or null scope, as when no user is known, shares the _all folder. For
            // example, kind grid, scope 42 and id g1 give data/UIConfig/grid/42/g1.json.
            path = Path.Combine(path, string.IsNullOrEmpty(scope) ? "_all" : SafeName(scope));
            return Path.Combine(path, SafeName(configId) + ".json");
        }

        /// <summary>The current user's scope: the session variable Settings.ProfileKeySessionVarName.</summary>
        protected static string GetUserScope(string sessionVarName)
        {
            HttpContext context = HttpContext.Current;
            // Outside a request, without session state, or with no variable name, the scope is
            // null.
            if (context == null || context.Session == null || string.IsNullOrEmpty(sessionVarName))
            {
                return null;
            }
            object userId = context.Session[sessionVarName];
            return userId == null ? null : userId.ToString();
        }

        private static string SafeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        protected static T ReadFile<T>(string filename) where T : class
        {
            if (!File.Exists(filename))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filename, Encoding.UTF8));
        }

        protected static void WriteFile(string filename, object data)
        {
            // Creating the folder first lets the first save for a new kind, menu or user succeed;
            // an existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            File.WriteAllText(filename, JsonConvert.SerializeObject(data), Encoding.UTF8);
        }
    }
}
