// Stand-in for IIS's application pools (Microsoft.Web.Administration): <applicationPools><add …/>
// elements of the applicationHost.config-shaped file.
using System;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public sealed partial class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XmlElement element) : base(element, "add", x => new ApplicationPool(x))
        {
        }

        public ApplicationPool Add(string name)
        {
            ApplicationPool pool = CreateElement("add");
            pool.Name = name;
            return Add(pool);
        }
    }

    public sealed partial class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XmlElement element) : base(element)
        {
        }

        public string Name
        {
            get { return (string)GetAttributeValue("name"); }
            set { SetAttributeValue("name", value); }
        }

        public string ManagedRuntimeVersion
        {
            get { return (string)GetAttributeValue("managedRuntimeVersion"); }
            set { SetAttributeValue("managedRuntimeVersion", value); }
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(ChildElement("processModel")); }
        }

        public ApplicationPoolRecycling Recycling
        {
            get { return new ApplicationPoolRecycling(ChildElement("recycling")); }
        }
    }

    public sealed class ApplicationPoolDefaults : ConfigurationElement
    {
        internal ApplicationPoolDefaults(XmlElement element) : base(element)
        {
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(ChildElement("processModel")); }
        }
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XmlElement element) : base(element)
        {
        }

        /// <summary>
        /// Set-only in this stub, whereas Microsoft.Web.Administration also lets IdentityType, and
        /// IdleTimeout below, be read.
        /// </summary>
        public ProcessModelIdentityType IdentityType
        {
            set { SetAttributeValue("identityType", value.ToString()); }
        }

        public TimeSpan IdleTimeout
        {
            set { SetTimeSpan("idleTimeout", value); }
        }
    }

    public sealed class ApplicationPoolRecycling : ConfigurationElement
    {
        internal ApplicationPoolRecycling(XmlElement element) : base(element)
        {
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart
        {
            get { return new ApplicationPoolPeriodicRestart(ChildElement("periodicRestart")); }
        }
    }

    public sealed class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        internal ApplicationPoolPeriodicRestart(XmlElement element) : base(element)
        {
        }

        /// <summary>
        /// Also set-only here, unlike the library's Time, which can be read.
        /// </summary>
        public TimeSpan Time
        {
            set { SetTimeSpan("time", value); }
        }
    }
}
