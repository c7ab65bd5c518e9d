// Stand-in for IIS's Microsoft.Web.Administration.ServerManager. IIS keeps its configuration in
// applicationHost.config; here that file is an XML file found through ApplicationHostFile.Path.
using System;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>Loads and saves the applicationHost.config-shaped file (the one place for it).</summary>
    internal static class ApplicationHostFile
    {
        /// <summary>The environment variable IIS_APPLICATIONHOST_CONFIG, else applicationHost.config beside the exe.</summary>
        public static string Path
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config");
                return path;
            }
        }

        public static XmlDocument Load()
        {
            var doc = new XmlDocument();
            if (File.Exists(Path))
                doc.Load(Path);
            else
                doc.LoadXml("<configuration />");
            return doc;
        }

        public static void Save(XmlDocument doc)
        {
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
            Directory.CreateDirectory(dir);
            doc.Save(Path);
        }
    }

    public sealed partial class ServerManager : IDisposable
    {
        private readonly XmlDocument _doc;

        public ServerManager()
        {
            _doc = ApplicationHostFile.Load();
        }

        private ConfigurationElement AppHostSection(string name)
        {
            return GetApplicationHostConfiguration().GetSection("system.applicationHost/" + name);
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(AppHostSection("applicationPools").Element); }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(AppHostSection("sites").Element); }
        }

        public ApplicationPoolDefaults ApplicationPoolDefaults
        {
            get { return new ApplicationPoolDefaults(AppHostSection("applicationPools").ChildElement("applicationPoolDefaults")); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(_doc);
        }

        public void CommitChanges()
        {
            ApplicationHostFile.Save(_doc);
        }

        /// <summary>
        /// Dispose does nothing here, since the class holds only an in-memory XML document; the
        /// real ServerManager releases the native configuration objects it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
