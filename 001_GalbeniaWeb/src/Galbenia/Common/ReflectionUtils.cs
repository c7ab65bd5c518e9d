using System;
using System.Globalization;
using System.Reflection;

namespace Galbenia.Common
{
    public static partial class ReflectionUtils
    {
        private const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>Sets the public property (case ignored), the value converted to its type; a missing one throws.</summary>
        public static void SetPropValue(object target, string name, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(name, PublicInstance);
            if (property == null || !property.CanWrite)
            {
                throw new MissingMemberException(target.GetType().FullName, name);
            }
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            property.SetValue(target, value, null);
        }

        /// <summary>The value of the public property (case ignored), or null when there is no such property.</summary>
        public static PropValue FindProp(object target, string name)
        {
            PropertyInfo property = target != null ? target.GetType().GetProperty(name, PublicInstance) : null;
            return property != null && property.CanRead && property.GetIndexParameters().Length == 0
                ? new PropValue(property.GetValue(target, null))
                : null;
        }

        /// <summary>Primitives, enums, string, decimal, DateTime, Guid and their nullables.</summary>
        public static bool IsPrimitiveType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid);
        }
    }
}
