/*
 * Exposes the pages element's attributes as read-only typed values; each getter casts the parsed
 * attribute that the configuration system stores under that name.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>&lt;pages assembly="..." css="a.css,b.css" defaultEncodingName="utf-8" defaultSkinName="..." enableDebugJs="false" webUnit="false" /&gt;</summary>
    public partial class Pages : ConfigurationElement
    {
        [ConfigurationProperty("assembly")]
        public string Assembly { get { return (string)this["assembly"]; } }

        /// <summary>
        /// Returned as the single attribute string; this getter does not split it into separate
        /// file names.
        /// </summary>
        [ConfigurationProperty("css")]
        public string Css { get { return (string)this["css"]; } }

        [ConfigurationProperty("defaultEncodingName")]
        public string DefaultEncodingName { get { return (string)this["defaultEncodingName"]; } }

        [ConfigurationProperty("defaultSkinName")]
        public string DefaultSkinName { get { return (string)this["defaultSkinName"]; } }

        [ConfigurationProperty("defaultV5SkinName")]
        public string DefaultV5SkinName { get { return (string)this["defaultV5SkinName"]; } }

        /// <summary>
        /// When the attribute is omitted, the DefaultValue of false is returned, so the bool cast
        /// does not receive null.
        /// </summary>
        [ConfigurationProperty("enableDebugJs", DefaultValue = false)]
        public bool EnableDebugJs { get { return (bool)this["enableDebugJs"]; } }

        /// <summary>
        /// Like enableDebugJs, this reads false when the attribute is absent.
        /// </summary>
        [ConfigurationProperty("webUnit", DefaultValue = false)]
        public bool WebUnit { get { return (bool)this["webUnit"]; } }
    }
}
