/*
 * Marks a property with no database field; it hands FieldAttribute a null field name.
 */
using System;

namespace Galbenia.Web.ORM
{
    /// <summary>
    /// 属性不对应数据库字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DbIgnoreAttribute : FieldAttribute
    {
        public DbIgnoreAttribute()
            : base(null)
        {
        }
    }
}
