/*
 * Holds one switch, enableCompression, which is read as a bool and defaults to true when the
 * attribute is omitted.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>&lt;resourceHandler enableCompression="true" /&gt;</summary>
    public partial class ResourceHandlerSection : ConfigurationElement
    {
        [ConfigurationProperty("enableCompression", DefaultValue = true)]
        public bool EnableCompression { get { return (bool)this["enableCompression"]; } }
    }
}
