/*
 * Derives from the generated Resources class so it can use that class's ResourceManager to fetch
 * binary resources by name.
 */
using ConfigGuide.Properties;

namespace ConfigGuide.Util
{
    class ResourcesExtension : Resources
    {
        internal static byte[] GetResource(string name)
        {
            // Looks up the name in the Resources Culture; a missing name gives null, and a
            // resource that is not a byte array makes the cast throw.
            var result = ResourceManager.GetObject(name, Culture);
            return (byte[])result;
        }
    }
}
