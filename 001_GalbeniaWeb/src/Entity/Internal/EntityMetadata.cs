/*
 * Builds, for one entity type, a case-insensitive map from database field names and property names
 * to that type's properties, together with the ordered list of field names. The constructor takes
 * fields from the ORM table metadata and keeps only the Normal and PrimaryKey fields that are not
 * ignored and whose property exists. When two fields claim the same name, the first one wins.
 * GetPropertyMeta throws for an unknown name, while TryGetPropertyMeta only reports the miss,
 * which EntityExtensions uses to skip columns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Web.ORM;
using Galbenia.Web.ORM.Internal;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// DbEntity 使用的实体描述：表名取自 <see cref="TableAttribute"/>，字段取自 ORM 的表定义。
    /// </summary>
    internal sealed class EntityMetadata
    {
        /// <summary>
        /// Ignore-case keys let a column named USER_ID match a field declared as user_id.
        /// </summary>
        private readonly Dictionary<string, PropertyMeta> properties = new Dictionary<string, PropertyMeta>(StringComparer.OrdinalIgnoreCase);

        public EntityMetadata(Type entityType)
        {
            EntityType = entityType;
            TableMetadata table = TableMetadataCache.GetTableMetadata(entityType);
            // Without a TableAttribute the name stays null, which DbEntity refuses.
            if (entityType.GetCustomAttributes(typeof(TableAttribute), true).Length > 0)
            {
                TableName = table.TableName;
            }
            DbFieldNames = new List<string>();
            foreach (FieldMetadata field in table.Fields)
            {
                if (field.IsDbIgnore || (field.FieldKind != FieldKind.Normal && field.FieldKind != FieldKind.PrimaryKey))
                {
                    continue;
                }
                // GetProperty here matches a public property by exact case, unlike the dictionary
                // lookups.
                PropertyInfo property = entityType.GetProperty(field.PropertyName);
                // A repeated field name keeps its first mapping and is not added to DbFieldNames
                // again.
                if (property == null || properties.ContainsKey(field.FieldName))
                {
                    continue;
                }
                var meta = new PropertyMeta(property);
                properties[field.FieldName] = meta;
                // The property name is added only if no field has claimed it, so a field name wins
                // over a colliding property name.
                if (!properties.ContainsKey(field.PropertyName))
                {
                    properties[field.PropertyName] = meta;
                }
                DbFieldNames.Add(field.FieldName);
            }
        }

        public Type EntityType { get; private set; }

        public string TableName { get; private set; }

        /// <summary>
        /// A fresh copy is not made: callers that change the list must copy it first.
        /// </summary>
        public List<string> DbFieldNames { get; private set; }

        public PropertyMeta GetPropertyMeta(string fieldName)
        {
            PropertyMeta meta;
            if (!properties.TryGetValue(fieldName, out meta))
            {
                throw new InvalidOperationException(string.Format("实体 {0} 没有字段 {1}", EntityType.FullName, fieldName));
            }
            return meta;
        }

        internal bool TryGetPropertyMeta(string fieldName, out PropertyMeta meta)
        {
            return properties.TryGetValue(fieldName, out meta);
        }
    }
}
