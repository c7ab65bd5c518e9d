/*
 * Wraps a Newtonsoft JsonSerializer with fixed settings for both directions. Output skips
 * reference loops and writes dates as "yyyy-MM-dd HH:mm:ss". Input is parsed into a JToken tree
 * and rebuilt as plain values. ConvertToType then turns those plain values into typed objects by
 * round-tripping them through the same serializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// JSON 序列化。反序列化得到的对象为 <see cref="HashObject"/>，数组为 object[]，
    /// 整数为 int（超出时为 long），小数为 decimal。
    /// </summary>
    public class JavaScriptSerializer
    {
        private readonly JsonSerializer serializer;

        /// <summary>
        /// Instances come only from CreateInstance, and each holds its own JsonSerializer.
        /// </summary>
        private JavaScriptSerializer()
        {
            serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                FloatParseHandling = FloatParseHandling.Decimal
            });
        }

        public static JavaScriptSerializer CreateInstance()
        {
            return new JavaScriptSerializer();
        }

        public string Serialize(object obj)
        {
            var output = new StringBuilder();
            Serialize(obj, output);
            return output.ToString();
        }

        public void Serialize(object obj, StringBuilder output)
        {
            // The StringWriter appends to the caller's builder and writes with the invariant
            // culture.
            using (var writer = new StringWriter(output, CultureInfo.InvariantCulture))
            {
                serializer.Serialize(writer, obj);
            }
        }

        public object DeserializeObject(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // DateParseHandling.None keeps date-like strings as strings, so ObjectConverter can
            // parse them for the target type.
            using (var reader = new JsonTextReader(new StringReader(input)) { FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None })
            {
                return ToRaw(JToken.ReadFrom(reader));
            }
        }

        /// <summary>
        /// Turns a raw value (HashObject, object[], primitives) into the given type.
        /// </summary>
        internal object ConvertToType(object raw, Type type)
        {
            if (raw == null)
            {
                return null;
            }
            // A value that already has the requested type comes back unchanged. Any other value is
            // rebuilt as a JToken and read back as the type, so a HashObject fills a class's
            // members by name.
            if (type.IsInstanceOfType(raw))
            {
                return raw;
            }
            return JToken.FromObject(raw, serializer).ToObject(type, serializer);
        }

        private static object ToRaw(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var hash = new HashObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        hash[property.Name] = ToRaw(property.Value);
                    }
                    return hash;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToRaw(item));
                    }
                    return list.ToArray();
                case JTokenType.Integer:
                    object value = ((JValue)token).Value;
                    long l;
                    if (value is long || value is int)
                    {
                        l = Convert.ToInt64(value);
                        // An integer that fits in int becomes an int and a larger one stays a
                        // long: 42 gives int 42, and 3000000000 gives long 3000000000.
                        return (l >= int.MinValue && l <= int.MaxValue) ? (object)(int)l : l;
                    }
                    return Convert.ToDecimal(value);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                // Strings, booleans and decimals are returned exactly as the JValue holds them.
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
