// Stand-in for IIS's Microsoft.Web.Administration configuration API (Configuration, sections,
// elements, collections) over the applicationHost.config-shaped XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed class Configuration
    {
        private readonly XmlDocument _doc;

        internal Configuration(XmlDocument doc)
        {
            _doc = doc;
        }

        /// <summary>A section path such as "system.webServer/security/isapiCgiRestriction"; missing levels are created.</summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            XmlElement element = _doc.DocumentElement;
            foreach (string name in sectionPath.Split('/'))
                element = ConfigurationElement.Child(element, name);
            return new ConfigurationSection(element);
        }
    }

    public partial class ConfigurationElement
    {
        internal ConfigurationElement(XmlElement element)
        {
            Element = element;
        }

        /// <summary>The XML element this view reads and writes.</summary>
        internal XmlElement Element { get; }

        public string ElementTagName { get { return Element.Name; } }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        /// <summary>The attribute's text, or null when the file doesn't hold it.</summary>
        public object GetAttributeValue(string attributeName)
        {
            // An attribute absent from the file gives null here, while the real API gives the
            // default value its configuration schema defines for a known attribute.
            XmlAttribute attribute = Element.Attributes[attributeName];
            return attribute == null ? null : attribute.Value;
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            string text;
            if (value is bool)
                text = (bool)value ? "true" : "false";
            else
                text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            Element.SetAttribute(attributeName, text);
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element);
        }

        internal XmlElement ChildElement(string name)
        {
            return Child(Element, name);
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            XmlElement child = parent[name];
            if (child == null)
                child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            return child;
        }

        internal void SetTimeSpan(string attributeName, TimeSpan value)
        {
            SetAttributeValue(attributeName, value.ToString("c"));
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XmlElement element) : base(element)
        {
        }
    }

    /// <summary>The child elements of one element, in file order.</summary>
    public class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string _itemTagName;
        private readonly Func<XmlElement, T> _wrap;

        internal ConfigurationElementCollectionBase(XmlElement element, string itemTagName, Func<XmlElement, T> wrap) : base(element)
        {
            _itemTagName = itemTagName;
            _wrap = wrap;
        }

        private IEnumerable<XmlElement> Items
        {
            get { return Element.ChildNodes.OfType<XmlElement>().Where(x => _itemTagName == null || x.Name == _itemTagName); }
        }

        public int Count { get { return Items.Count(); } }

        public T this[int index] { get { return _wrap(Items.ElementAt(index)); } }

        public T CreateElement(string elementTagName)
        {
            return _wrap(Element.OwnerDocument.CreateElement(elementTagName));
        }

        public T Add(T element)
        {
            Element.AppendChild(element.Element);
            return element;
        }

        public void Remove(T element)
        {
            Element.RemoveChild(element.Element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Select(_wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XmlElement element) : base(element, null, x => new ConfigurationElement(x))
        {
        }
    }
}
