/*
 * Maps DataRow and DataTable contents onto new entity objects using the per-type metadata cached
 * by EntityMetadataCache. Both public entry points fetch that metadata and pass it to the private
 * ToEntity. ToEntity walks the row's columns, skips any column without a writable mapped property,
 * and sets the rest after ConvertValue has coerced each cell to the property's type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// 把数据行转为实体：列按字段名（或属性名，不分大小写）对应属性，没有对应属性的列被略过。
    /// </summary>
    internal static class EntityExtensions
    {
        public static T ToEntity<T>(this DataRow row) where T : class, new()
        {
            EntityMetadata metadata = EntityMetadataCache.GetEntityMetadata(typeof(T));
            return ToEntity<T>(row, metadata);
        }

        public static IList<T> ToEntities<T>(this DataTable table) where T : class, new()
        {
            var list = new List<T>();
            // A null table gives an empty list rather than an exception.
            if (table == null)
            {
                return list;
            }
            // Metadata is fetched once for the whole table, not once per row.
            EntityMetadata metadata = EntityMetadataCache.GetEntityMetadata(typeof(T));
            foreach (DataRow row in table.Rows)
            {
                list.Add(ToEntity<T>(row, metadata));
            }
            return list;
        }

        private static T ToEntity<T>(DataRow row, EntityMetadata metadata) where T : class, new()
        {
            T entity = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyMeta meta;
                // Unknown columns and read-only properties are skipped, so those properties keep
                // the values the entity's constructor gave them.
                if (!metadata.TryGetPropertyMeta(column.ColumnName, out meta) || !meta.PropertyInfo.CanWrite)
                {
                    continue;
                }
                object value = row[column];
                meta.PropertyInfo.SetValue(entity, ConvertValue(value, meta.PropertyInfo.PropertyType), null);
            }
            return entity;
        }

        private static object ConvertValue(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                // DBNull into an int property gives 0 through Activator; into int? or a reference
                // type it gives null.
                return target == type && type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                // Strings parse by member name with case ignored; numbers go through Int64, so 2
                // becomes the member whose value is 2.
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, Convert.ToInt64(value));
            }
            // Other mismatches, such as a decimal cell for an int property, go through ChangeType
            // with invariant culture, which throws when no conversion exists.
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
