using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The tags of one XML namespace of the scripts: element name (case ignored) to tag class.
    /// Libraries are registered once per AppDomain under their namespace URI.
    /// </summary>
    public partial class TagLibrary
    {
        private static readonly Dictionary<string, TagLibrary> libraries = new Dictionary<string, TagLibrary>();
        private readonly Dictionary<string, Type> tags = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A namespace already registered is replaced.</summary>
        public static void Register(string namespaceURI, TagLibrary tagLibrary)
        {
            lock (libraries)
            {
                libraries[namespaceURI] = tagLibrary;
            }
        }

        /// <summary>The library of the namespace, or null.</summary>
        public static TagLibrary GetTagLibrary(string namespaceURI)
        {
            TagLibrary tagLibrary;
            lock (libraries)
            {
                return namespaceURI != null && libraries.TryGetValue(namespaceURI, out tagLibrary) ? tagLibrary : null;
            }
        }

        /// <summary>The type must be a Tag; a name registered again takes the later type.</summary>
        protected void RegisterTag(string name, Type type)
        {
            if (!typeof(Tag).IsAssignableFrom(type))
            {
                throw new ArgumentException(type.FullName + " 不是标签类型", "type");
            }
            tags[name] = type;
        }

        /// <summary>Registers the type under its class name.</summary>
        protected void RegisterTag(Type type)
        {
            RegisterTag(type.Name, type);
        }

        /// <summary>The tag class of the element name, or null.</summary>
        public Type GetTagType(string name)
        {
            Type type;
            return tags.TryGetValue(name, out type) ? type : null;
        }
    }
}
