/*
 * Configuration element pairing a panel style name, which must be present and is its collection
 * key, with an optional CSS class name.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>&lt;add name="..." cssClass="..." /&gt; of panelStyles.</summary>
    public partial class PanelStyleInfo : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        [ConfigurationProperty("cssClass")]
        public string CssClass { get { return (string)this["cssClass"]; } }
    }
}
