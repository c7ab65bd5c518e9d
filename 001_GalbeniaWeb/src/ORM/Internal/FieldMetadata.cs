/*
 * Describes how one object property maps to a stored field. It holds the property's name and type,
 * the field kind and column name, and flags for CUID use and database exclusion. For a foreign key
 * it also holds the related table and that table's field. It has no logic of its own. Because
 * ForeignField is itself a FieldMetadata, the metadata of related tables can point at each other.
 */
using System;

namespace Galbenia.Web.ORM.Internal
{
    /// <summary>
    /// 字段定义描述
    /// </summary>
    internal sealed class FieldMetadata
    {
        #region properties
        public string PropertyName
        {
            get;
            set;
        }
        public Type PropertyType
        {
            get;
            set;
        }
        public FieldKind FieldKind
        {
            get;
            set;
        }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }
        /// <summary>
        /// 是否作为CUID
        /// </summary>
        public bool IsCuid
        {
            get;
            set;
        }
        /// <summary>
        /// 若是外键，则表示外键对应的关联表定义
        /// </summary>
        /// <remarks>
        /// 当指定此属性，则会指定后面的 ForeignField
        /// </remarks>
        public TableMetadata ForeignTable
        {
            get;
            set;
        }

        /// <summary>
        /// 外键关联表的字段
        /// </summary>
        public FieldMetadata ForeignField
        {
            get;
            set;
        }

        public bool IsDbIgnore
        {
            get;
            set;
        }

        /// <summary>
        /// 复制字段名
        /// </summary>
        public string CopyFieldName
        {
            get;
            set;
        }
        #endregion
    }
}
