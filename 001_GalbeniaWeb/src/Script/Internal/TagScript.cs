/*
 * Turns a script file's XML into a tree of scripts and runs it. Load picks an embedded resource or
 * a site file, and both paths keep parsed results in a shared, locked cache. Parse walks the XML
 * with ParseContent and ParseElement, which call each other recursively, turning text into text or
 * expression scripts and elements into library or static tags. A stack of open elements passed
 * down the recursion decides whether text is encoded and, through CheckChildType, whether a
 * library tag may stand where it is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.Hosting;
using System.Xml;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script.Expression;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// A parsed script file (.gspx): XML whose element namespaces name the tag libraries. An
    /// element a library registers becomes its tag; any other element a StaticTag written as it
    /// is; text (with ${...} expressions) is written to the page. Parsed scripts are kept until
    /// their file changes.
    /// </summary>
    public partial class TagScript
    {
        public class GspxResolveItem
        {
            public string GspxResolved;
        }

        private class CacheEntry
        {
            public TagScript Script;
            /// <summary>
            /// The file's last write time (UTC) when it was parsed; it is left at its default for
            /// embedded scripts, whose entries are looked up without it.
            /// </summary>
            public DateTime Stamp;
        }

        private static readonly Dictionary<string, GspxResolveItem> gspxResolveCache = new Dictionary<string, GspxResolveItem>();
        /// <summary>
        /// Keyed by a full file path or by "assembly:resource", with case ignored; it is shared by
        /// all requests, so every access takes its lock.
        /// </summary>
        private static readonly Dictionary<string, CacheEntry> cache = new Dictionary<string, CacheEntry>(StringComparer.OrdinalIgnoreCase);

        private readonly IScript root;

        private TagScript(IScript root)
        {
            this.root = root;
        }

        /// <summary>The pages' rendered HTML by page id, while Settings.GspxResolveCache is on; else null.</summary>
        public static Dictionary<string, GspxResolveItem> GspxResolveCache
        {
            // Switching the setting off hides the dictionary without clearing it, so earlier
            // entries come back when the setting is switched on again.
            get { return Settings.GspxResolveCache ? gspxResolveCache : null; }
        }

        public void Run(ScriptContext context, HtmlTextWriter writer)
        {
            root.Run(context, writer);
        }

        /// <summary>
        /// The script of the page: a file of the site, or, under a path of the pathMap (_Sys/...),
        /// a resource embedded in the mapped assembly. Null when there is none.
        /// </summary>
        public static TagScript Load(PageInfo pageInfo)
        {
            if (pageInfo.IsEmbedded)
            {
                Assembly assembly = ResourceHandler.GetAssembly(pageInfo.AssemblyName);
                if (assembly == null)
                {
                    return null;
                }
                string resourceName = ResourceHandler.GetResourceName(pageInfo.AssemblyName, pageInfo.InnerPath);
                string key = pageInfo.AssemblyName + ":" + resourceName;
                // The lock is held only for the lookup and for the store, not during the parse, so
                // two first requests can both parse the resource; the later store wins.
                lock (cache)
                {
                    CacheEntry entry;
                    if (cache.TryGetValue(key, out entry))
                    {
                        return entry.Script;
                    }
                }
                // A missing resource gives null and caches nothing, so it is looked up again on
                // the next call.
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    TagScript script = Parse(new StreamReader(stream), pageInfo.ScriptPath);
                    lock (cache)
                    {
                        // Embedded entries are never checked again: a resource stays as it was
                        // first parsed, since this class never removes the entry.
                        cache[key] = new CacheEntry { Script = script };
                    }
                    return script;
                }
            }
            // When MapPath gives null, the path is taken under the application's base directory
            // instead.
            string path = HostingEnvironment.MapPath("~/" + pageInfo.ScriptPath) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pageInfo.ScriptPath);
            return LoadFile(path, pageInfo.ScriptPath);
        }

        /// <summary>The file's script, parsed again when the file changed; null when it doesn't exist.</summary>
        public static TagScript LoadFile(string path, string scriptPath)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            // The time is read before the file is, so a write during the parse leaves an older
            // stamp and the next load parses again.
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            lock (cache)
            {
                CacheEntry entry;
                // Equality is checked, not a later time, so any change of the time, even back to
                // an earlier one, causes a new parse.
                if (cache.TryGetValue(path, out entry) && entry.Stamp == stamp)
                {
                    return entry.Script;
                }
            }
            TagScript script;
            using (StreamReader reader = new StreamReader(path, true))
            {
                script = Parse(reader, scriptPath);
            }
            lock (cache)
            {
                cache[path] = new CacheEntry { Script = script, Stamp = stamp };
            }
            return script;
        }

        /// <summary>Parses and compiles a script; an XML or script error comes with its location.</summary>
        public static TagScript Parse(TextReader textReader, string fileName)
        {
            Platform.Init();
            // Comments and processing instructions never reach the page, and a DTD is skipped
            // instead of refused.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                DtdProcessing = DtdProcessing.Ignore
            };
            try
            {
                using (XmlReader reader = XmlReader.Create(textReader, settings))
                {
                    ScriptBlock block = new ScriptBlock();
                    ParseContent(reader, block, new List<ElementScript>(), fileName);
                    return new TagScript(block.Compile());
                }
            }
            catch (XmlException e)
            {
                // Only XML errors are caught here, and their element is unknown, hence "?"; script
                // errors already carry the location ParseElement gave them.
                throw new ScriptException(e.Message, e) { Location = new Location(fileName, "?", e.LineNumber, e.LinePosition) };
            }
        }

        private static void ParseContent(XmlReader reader, ScriptBlock block, List<ElementScript> ancestors, string fileName)
        {
            // Each nested element consumes its own end tag in its own call, so the EndElement met
            // here closes the element whose body this is; otherwise the loop ends with the
            // document.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        block.AddScript(ParseElement(reader, ancestors, fileName));
                        break;
                    case XmlNodeType.EndElement:
                        return;
                    case XmlNodeType.Text:
                        // The text of <script> and <style> is not HTML: it is written as it is, as CDATA is.
                        string parent = ancestors.Count > 0 ? ancestors[ancestors.Count - 1].Name : null;
                        // The reader gives text already decoded, so "a &lt; b" inside a div is
                        // read as "a < b" and encoded back, while inside script it is written as
                        // "a < b".
                        block.AddScript(ParseText(reader.Value, !string.Equals(parent, "script", StringComparison.OrdinalIgnoreCase) && !string.Equals(parent, "style", StringComparison.OrdinalIgnoreCase)));
                        break;
                    case XmlNodeType.CDATA:
                        block.AddScript(ParseText(reader.Value, false));
                        break;
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        // Whitespace inside an element is kept but never encoded; whitespace
                        // outside every element, around the root, is dropped.
                        if (ancestors.Count > 0)
                        {
                            block.AddScript(new TextScript(reader.Value, false));
                        }
                        break;
                }
            }
        }

        private static IScript ParseText(string text, bool encode)
        {
            // Text without ${ stays a single text script. Otherwise the constant parts keep the
            // same encoding, and each other part becomes an expression evaluated when the page
            // runs.
            if (text.IndexOf("${", StringComparison.Ordinal) < 0)
            {
                return new TextScript(text, encode);
            }
            CompositeTextScriptBlock block = new CompositeTextScriptBlock();
            foreach (IExpression part in ExpressionParser.ParseParts(text))
            {
                ConstantExpression constant = part as ConstantExpression;
                block.AddScript(constant != null ? (IScript)new TextScript((string)constant.Value, encode) : new ExpressionScript(part));
            }
            return block;
        }

        private static ElementScript ParseElement(XmlReader reader, List<ElementScript> ancestors, string fileName)
        {
            IXmlLineInfo lineInfo = (IXmlLineInfo)reader;
            // The location is taken while the reader is still on the element, before it moves to
            // the attributes.
            Location location = new Location(fileName, reader.Name, lineInfo.LineNumber, lineInfo.LinePosition);
            TagLibrary library = TagLibrary.GetTagLibrary(reader.NamespaceURI);
            Type tagType = library != null ? library.GetTagType(reader.LocalName) : null;
            // A namespace with no library, or a name the library doesn't register, makes a static
            // tag that keeps its namespace and name.
            ElementScript element = tagType != null
                ? new ElementScript(tagType, null, reader.LocalName, location)
                : new ElementScript(null, new StaticTagFactory(reader.NamespaceURI, reader.LocalName, reader.LocalName), reader.LocalName, location);
            try
            {
                if (tagType != null)
                {
                    CheckChildType(tagType, ancestors);
                }
                // This is read before moving to the attributes, since the reader reports false
                // while it is on an attribute node.
                bool isEmpty = reader.IsEmptyElement;
                if (reader.MoveToFirstAttribute())
                {
                    do
                    {
                        // Namespace declarations (xmlns and xmlns:prefix) are not attributes of
                        // the tag. A continue in a do-while goes to the condition, so the next
                        // attribute is still read.
                        if (reader.Prefix == "xmlns" || (reader.Prefix.Length == 0 && reader.LocalName == "xmlns"))
                        {
                            continue;
                        }
                        // Every attribute value is parsed as an expression and stored under its
                        // local name, with the prefix dropped.
                        element.AddAttribute(reader.LocalName, ExpressionParser.Parse(reader.Value));
                    } while (reader.MoveToNextAttribute());
                    reader.MoveToElement();
                }
                if (!isEmpty)
                {
                    ScriptBlock body = new ScriptBlock();
                    // The element stays on the stack while its body is parsed, so its children see
                    // it as their parent, and is taken off afterwards; a self-closing element gets
                    // no Body.
                    ancestors.Add(element);
                    ParseContent(reader, body, ancestors, fileName);
                    ancestors.RemoveAt(ancestors.Count - 1);
                    element.Body = body;
                }
            }
            catch (ScriptException e)
            {
                // Only the innermost element fills in the location, so an error keeps the place
                // where it happened as it passes outward.
                if (e.Location == null)
                {
                    e.Location = location;
                }
                throw;
            }
            return element;
        }

        /// <summary>
        /// The nearest enclosing library tag, Core tags skipped, decides: a type in its
        /// NotChildType list is refused, and so is one outside a non-empty ChildType list. Core
        /// tags go anywhere.
        /// </summary>
        private static void CheckChildType(Type tagType, List<ElementScript> ancestors)
        {
            if (IsCoreTag(tagType))
            {
                return;
            }
            // A static element (one with no tag type) ends the search with no check. So a library
            // tag inside a plain HTML element inside another library tag is never checked against
            // that outer tag.
            for (int i = ancestors.Count - 1; i >= 0; i--)
            {
                Type parentType = ancestors[i].TagType;
                if (parentType == null)
                {
                    return;
                }
                if (IsCoreTag(parentType))
                {
                    continue;
                }
                foreach (NotChildTypeAttribute notChild in parentType.GetCustomAttributes(typeof(NotChildTypeAttribute), true))
                {
                    foreach (Type type in notChild.Types)
                    {
                        // IsAssignableFrom also refuses subclasses of a listed type.
                        if (type.IsAssignableFrom(tagType))
                        {
                            throw RefusedChild(tagType, parentType, null);
                        }
                    }
                }
                foreach (ChildTypeAttribute child in parentType.GetCustomAttributes(typeof(ChildTypeAttribute), true))
                {
                    // Each ChildType attribute, inherited ones included, must accept the type; one
                    // with an empty list accepts every type.
                    if (child.Types.Length > 0 && Array.Find(child.Types, type => type.IsAssignableFrom(tagType)) == null)
                    {
                        throw RefusedChild(tagType, parentType, child.TypeName);
                    }
                }
                return;
            }
        }

        private static bool IsCoreTag(Type type)
        {
            return type.Namespace == typeof(Core.CoreTagLibrary).Namespace;
        }

        private static ScriptException RefusedChild(Type tagType, Type parentType, string typeName)
        {
            // The part naming the allowed types is added only when typeName is non-empty; null
            // adds nothing to the format.
            return new ScriptException(string.Format("<{0}> 不能作为 <{1}> 的子标签{2}", tagType.Name, parentType.Name,
                string.IsNullOrEmpty(typeName) ? null : "（只能包含 " + typeName + "）"));
        }
    }
}
