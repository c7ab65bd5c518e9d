/*
 * Renders a tag whose qualified name is fixed when the tag is built: it writes the begin tag, then
 * each collected attribute, then the tag body through InvokeBody, then the end tag. Attribute
 * values arrive through SetAttribute and are kept as strings; Uri and LocalName are only stored
 * and read back.
 */
using System;


namespace Galbenia.Web.Script.Internal {
    internal class StaticTag : DynaTag {
        private string uri;
        private string qName;
        private string localName;
        private XmlAttributes attributes = new XmlAttributes();

        public StaticTag() { }

        public StaticTag(String uri, String localName, String qName) {
            this.uri = uri;
            this.localName = localName;
            this.qName = qName;
        }

        public override String ToString() {
            return base.ToString() + "[qname=" + qName + ";attributes=" + attributes + "]";
        }

        public override void DoTag(HtmlTextWriter writer) {
            // Any failure while writing, including one raised from the body, surfaces as a
            // ScriptTagException wrapping the original exception.
            try {
                writer.WriteBeginTag(this.qName);

                foreach (String name in this.attributes) {
                    writer.WriteAttribute(name, this.attributes[name]);
                }
                InvokeBody(writer);
                writer.WriteEndTag();
            } catch (Exception ex) {
                throw new ScriptTagException(ex);
            }
        }

        public override void SetAttribute(string name, object value) {
            // A null value deletes the attribute so it is not written; other values are stored
            // through ToString.
            if (value != null) {
                this.attributes[name] = value.ToString();
            } else {
                this.attributes.Remove(name);
            }
        }

        public String Uri {
            get {
                return uri;
            }
        }

        public String LocalName {
            get {
                return localName;
            }
        }
    }
}
