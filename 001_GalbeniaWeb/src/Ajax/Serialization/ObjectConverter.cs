/*
 * Converts one raw value to a parameter or property type. Any failure is wrapped in an
 * InvalidOperationException whose message names the value's path and the type.
 */
using System;
using System.Globalization;

namespace Galbenia.Web.Ajax.Serialization
{
    /// <summary>
    /// 把反序列化得到的原始值转为参数的类型
    /// </summary>
    internal static class ObjectConverter
    {
        /// <summary>
        /// path names the value in error messages.
        /// </summary>
        public static object ConvertObjectToType(object o, Type type, JavaScriptSerializer serializer, string path)
        {
            try
            {
                if (o == null)
                {
                    // Null gives the default of a non-nullable value type, such as 0 for int, and
                    // null for any other type.
                    return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                }
                Type target = Nullable.GetUnderlyingType(type) ?? type;
                if (target.IsInstanceOfType(o))
                {
                    return o;
                }
                if (o is string && target != typeof(string) && (target.IsPrimitive || target == typeof(decimal) || target == typeof(DateTime)))
                {
                    string s = (string)o;
                    // An empty string for a nullable primitive means no value: "" to int? gives
                    // null, "12" to int gives 12, and "" to int fails in ChangeType.
                    if (s.Length == 0 && target != type)
                    {
                        return null;
                    }
                    return Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
                }
                return serializer.ConvertToType(o, type);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("“{0}”的值不能转为 {1}：{2}", path, type.Name, ex.Message), ex);
            }
        }
    }
}
