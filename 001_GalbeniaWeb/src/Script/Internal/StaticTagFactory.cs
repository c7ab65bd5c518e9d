/*
 * Produces a new StaticTag on each call, with the namespace, local name and qualified name given
 * to the factory; CreateTag ignores its name and attributes arguments.
 */
using System;

namespace Galbenia.Web.Script.Internal {
    internal class StaticTagFactory : ITagFactory {
        
        private string namespaceURI;
        private string localName;
        private string qName;

        internal StaticTagFactory(String namespaceURI, String localName, String qName) {
            this.namespaceURI = namespaceURI;
            this.localName = localName;
            this.qName = qName;
        }

        public ITag CreateTag(String name, XmlAttributes attributes) {
            return new StaticTag(this.namespaceURI, this.localName, this.qName);
        }
    }
}
