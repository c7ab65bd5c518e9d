using Microsoft.Win32;

namespace ConfigGuide.Util
{
    public static class RegistryKeyUtils
    {
        /// <summary>
        /// The value name under HKEY_LOCAL_MACHINE\subKey, or null when the key or value is missing.
        /// </summary>
        public static object GetLMKeyValue(string subKey, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
