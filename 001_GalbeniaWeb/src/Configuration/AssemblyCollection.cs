/*
 * Configuration collection of assembly entries, each identified by its assembly name, so lookups
 * and duplicate checks go by that name.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    public partial class AssemblyCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new AssemblyInfo();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the required assembly attribute as written in the configuration.
            return ((AssemblyInfo)element).Assembly;
        }
    }
}
