using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>&lt;add name="folder" assembly="..." /&gt; of pathMap: pages under the folder are embedded in the assembly.</summary>
    public partial class PathInfo : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        [ConfigurationProperty("assembly")]
        public string Assembly { get { return (string)this["assembly"]; } }
    }
}
