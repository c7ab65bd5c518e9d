/*
 * Holds one entity's table description: its name, caching flag, fields and primary key. It also
 * keeps a case-insensitive lookup from property name to field, which InitFieldsCache must build
 * before GetFieldByPropertyName is called.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.ORM.Internal
{
    /// <summary>
    /// 表定义描述
    /// </summary>
    internal sealed class TableMetadata
    {
        private Dictionary<string, FieldMetadata> fieldsByProperty;

        public Type EntityType { get; set; }

        public string TableName { get; set; }

        public bool IsCached { get; set; }

        public FieldMetadataCollection Fields { get; set; }

        public FieldMetadata PrimaryKeyField { get; set; }

        /// <summary>
        /// Builds the property-name lookup once; later calls keep the first one.
        /// </summary>
        public void InitFieldsCache()
        {
            if (fieldsByProperty != null)
            {
                return;
            }
            var cache = new Dictionary<string, FieldMetadata>(StringComparer.OrdinalIgnoreCase);
            foreach (FieldMetadata field in Fields)
            {
                // Keys ignore case, so "Name" and "name" meet; a later field with the same
                // property name replaces an earlier one.
                cache[field.PropertyName] = field;
            }
            fieldsByProperty = cache;
        }

        public FieldMetadata GetFieldByPropertyName(string propertyName)
        {
            FieldMetadata field;
            // An unknown property name throws InvalidOperationException naming the table and the
            // property, rather than returning null.
            if (!fieldsByProperty.TryGetValue(propertyName, out field))
            {
                throw new InvalidOperationException(string.Format("表 {0} 中找不到属性 {1}", TableName, propertyName));
            }
            return field;
        }

        public void MustHavePrimaryKey()
        {
            if (PrimaryKeyField == null)
            {
                throw new InvalidOperationException(string.Format("表 {0} 没有主关键字", TableName));
            }
        }
    }
}
