/*
 * A dictionary from names to values whose keys match ignoring case, so "Name" and "NAME" find one
 * entry, plus typed reads through GetValue. Both public constructors fix the comparer to ordinal
 * ignore-case. When copying, a source holding keys that differ only in case throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Case-insensitive name/value record.
    /// </summary>
    [Serializable]
    public partial class HashObject : Dictionary<string, object>, IHashObject
    {
        public HashObject() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public HashObject(IDictionary<string, object> dictionary) : base(dictionary, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Deserialization constructor required by Dictionary's ISerializable support, so
        /// [Serializable] instances can be read back.
        /// </summary>
        protected HashObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public T GetValue<T>(string key)
        {
            return GetValue(key, default(T));
        }

        /// <summary>
        /// A missing key or null value gives the default; other values are converted to T.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            object value;
            // DBNull counts as missing too, so values copied from a DataRow give the default.
            if (!TryGetValue(key, out value) || value == null || value is DBNull)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            // For a nullable target such as int?, the value is converted to int and then boxed
            // back.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                // Enum text is parsed ignoring case, so "red" matches a member Red, while a number
                // picks the member with that value.
                return (T)(value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value));
            }
            // Uses the invariant culture: the string "12.5" read as decimal gives 12.5m on any
            // server culture. A value that cannot be converted throws.
            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Shallow copy: the values themselves are shared.</summary>
        public IHashObject Clone()
        {
            return new HashObject(this);
        }
    }
}
