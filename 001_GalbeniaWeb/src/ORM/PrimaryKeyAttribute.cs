/*
 * Marks a property as the table's primary key; without an argument it hands FieldAttribute a null
 * field name, and IsCuid flags key values made by Cuid.
 */
using System;

namespace Galbenia.Web.ORM
{
    /// <summary>
    /// 主关键字
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : FieldAttribute
    {
        public PrimaryKeyAttribute()
            : base(null)
        {
        }

        public PrimaryKeyAttribute(string fieldName)
            : base(fieldName)
        {
        }

        /// <summary>
        /// 主关键字的值由 Cuid 生成
        /// </summary>
        public bool IsCuid { get; set; }
    }
}
