/*
 * Configuration collection of panel style entries, each identified by its style name, so lookups
 * and duplicate checks go by that name.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    public partial class PanelStyleCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new PanelStyleInfo();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PanelStyleInfo)element).Name;
        }
    }
}
