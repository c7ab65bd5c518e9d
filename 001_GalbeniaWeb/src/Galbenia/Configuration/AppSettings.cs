using System.Configuration;
using System.Globalization;

namespace Galbenia.Configuration
{
    /// <summary>The appSettings of the application's configuration (web.config).</summary>
    public static partial class AppSettings
    {
        public static string GetString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>Missing or not true/false gives false.</summary>
        public static bool GetBool(string key)
        {
            bool value;
            return bool.TryParse(GetString(key), out value) && value;
        }

        /// <summary>Missing or not a number gives 0.</summary>
        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
