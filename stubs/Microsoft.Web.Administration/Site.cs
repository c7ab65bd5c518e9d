// Stand-in for IIS's sites and applications (Microsoft.Web.Administration): <sites><site …/>
// elements of the applicationHost.config-shaped file.
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed partial class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XmlElement element) : base(element, "site", x => new Site(x))
        {
        }

        /// <summary>A site with the next free id, its root application and virtual directory, and an http binding on the port.</summary>
        public Site Add(string name, string physicalPath, int port)
        {
            long id = this.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
            Site site = CreateElement("site");
            site.Name = name;
            site.SetAttributeValue("id", id);
            Application application = site.Applications.CreateElement("application");
            application.Path = "/";
            site.Applications.Add(application);
            XmlElement directory = (XmlElement)application.Element.AppendChild(Element.OwnerDocument.CreateElement("virtualDirectory"));
            directory.SetAttribute("path", "/");
            directory.SetAttribute("physicalPath", physicalPath);
            XmlElement binding = (XmlElement)site.ChildElement("bindings").AppendChild(Element.OwnerDocument.CreateElement("binding"));
            binding.SetAttribute("protocol", "http");
            binding.SetAttribute("bindingInformation", string.Format(CultureInfo.InvariantCulture, "*:{0}:", port));
            return Add(site);
        }
    }

    public sealed partial class Site : ConfigurationElement
    {
        internal Site(XmlElement element) : base(element)
        {
        }

        public string Name
        {
            get { return (string)GetAttributeValue("name"); }
            set { SetAttributeValue("name", value); }
        }

        /// <summary>
        /// Id is read-only here and gives 0 when the element has no id attribute, while the real
        /// Site.Id can also be set.
        /// </summary>
        public long Id
        {
            get { return long.Parse((string)GetAttributeValue("id") ?? "0", CultureInfo.InvariantCulture); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XmlElement element) : base(element, "application", x => new Application(x))
        {
        }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(XmlElement element) : base(element)
        {
        }

        public string Path
        {
            get { return (string)GetAttributeValue("path"); }
            set { SetAttributeValue("path", value); }
        }

        public string ApplicationPoolName
        {
            get { return (string)GetAttributeValue("applicationPool"); }
            set { SetAttributeValue("applicationPool", value); }
        }
    }
}
