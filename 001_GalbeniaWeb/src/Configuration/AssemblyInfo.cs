using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>&lt;add assembly="..." resourcePath="..." /&gt;: an assembly whose embedded files are served, and their resource name prefix.</summary>
    public partial class AssemblyInfo : ConfigurationElement
    {
        [ConfigurationProperty("assembly", IsRequired = true, IsKey = true)]
        public string Assembly { get { return (string)this["assembly"]; } }

        [ConfigurationProperty("resourcePath")]
        public string ResourcePath { get { return (string)this["resourcePath"]; } }
    }
}
