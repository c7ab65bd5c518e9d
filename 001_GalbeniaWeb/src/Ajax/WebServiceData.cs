/*
 * Collects once per type the public static and instance methods marked [WebMethod], keyed by name
 * without regard to case. It also records the class's session setting and keeps one serializer
 * shared by every call to that service. The static cache is read and filled under a lock, so
 * concurrent first requests build the data only once, and entries are never removed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// A web service type's [WebMethod] methods, read once per type.
    /// </summary>
    internal class WebServiceData
    {
        private static readonly Dictionary<Type, WebServiceData> cache = new Dictionary<Type, WebServiceData>();
        private readonly Dictionary<string, WebServiceMethodData> methods = new Dictionary<string, WebServiceMethodData>(StringComparer.OrdinalIgnoreCase);
        private readonly JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();

        private WebServiceData(Type type)
        {
            Type = type;
            // A [WebService] on a base class also counts, because inherited attributes are
            // searched.
            var service = (WebServiceAttribute)Attribute.GetCustomAttribute(type, typeof(WebServiceAttribute), true);
            EnableSession = service != null && service.EnableSession;
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                var attribute = (WebMethodAttribute)Attribute.GetCustomAttribute(method, typeof(WebMethodAttribute), true);
                // Overloads and names differing only in case collapse to one entry: the first
                // method GetMethods returns is kept, and that order is not guaranteed.
                if (attribute != null && !methods.ContainsKey(method.Name))
                {
                    methods.Add(method.Name, new WebServiceMethodData(this, method, attribute));
                }
            }
        }

        internal static WebServiceData GetWebServiceData(Type type)
        {
            lock (cache)
            {
                WebServiceData data;
                if (!cache.TryGetValue(type, out data))
                {
                    data = new WebServiceData(type);
                    cache.Add(type, data);
                }
                return data;
            }
        }

        internal Type Type { get; private set; }

        /// <summary>The class-level [WebService(EnableSession = true)].</summary>
        internal bool EnableSession { get; private set; }

        internal JavaScriptSerializer Serializer
        {
            get { return serializer; }
        }

        internal ICollection<WebServiceMethodData> Methods
        {
            // The dictionary's live value collection, which the proxy generator walks to list
            // every method.
            get { return methods.Values; }
        }

        /// <summary>Null for a name that is no [WebMethod] of the type.</summary>
        internal WebServiceMethodData GetMethodData(string methodName)
        {
            WebServiceMethodData method;
            return methods.TryGetValue(methodName, out method) ? method : null;
        }
    }
}
