// Stand-in for IIS's run state of application pools and sites (Microsoft.Web.Administration):
// looked up by name, kept as a state attribute on their elements of the applicationHost.config-shaped
// file; Start() and Stop() take effect at once, as in IIS, so they save the file.
using System;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    public sealed partial class ApplicationPoolCollection
    {
        public ApplicationPool this[string name]
        {
            get { return this.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public sealed partial class SiteCollection
    {
        public Site this[string name]
        {
            get { return this.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public sealed partial class ApplicationPool
    {
        public ObjectState State { get { return GetState(); } }

        public ObjectState Start() { return SetState(ObjectState.Started); }

        public ObjectState Stop() { return SetState(ObjectState.Stopped); }
    }

    public sealed partial class Site
    {
        public ObjectState State { get { return GetState(); } }

        public ObjectState Start() { return SetState(ObjectState.Started); }

        public ObjectState Stop() { return SetState(ObjectState.Stopped); }
    }

    public partial class ConfigurationElement
    {
        /// <summary>A pool or site IIS was told nothing about runs, as a new one does in IIS.</summary>
        internal ObjectState GetState()
        {
            object value = GetAttributeValue("state");
            return value == null ? ObjectState.Started : (ObjectState)Enum.Parse(typeof(ObjectState), (string)value, true);
        }

        internal ObjectState SetState(ObjectState state)
        {
            SetAttributeValue("state", state.ToString());
            ApplicationHostFile.Save(Element.OwnerDocument);
            return state;
        }
    }
}
