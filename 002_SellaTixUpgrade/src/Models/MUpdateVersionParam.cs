/*
 * Plain data carriers for an update: a remote version record with a zip URL, and the local and
 * remote versions with ini file and zip address.
 */
namespace SellaTix.Upgrade.Models
{
    internal class MUpdateVersionParam
    {
        public string Version { get; set; }
        public string SelfVersion { get; set; }

        public string ZipUrl { get; set; }
    }

    public class UpdateParameter
    {
        public string LocalVersion { get; set; }
        public string RemoteVersion { get; set; }
        public string IniFile { get; set; }
        /// <summary>
        /// Only code inside this assembly can assign ZipUri.
        /// </summary>
        public string ZipUri { get; internal set; }
    }
}
