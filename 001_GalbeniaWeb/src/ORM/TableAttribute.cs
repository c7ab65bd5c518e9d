/*
 * Names the table that an entity class or interface maps to, and whether its records are cached;
 * Inherited is true, so a derived class read with inheritance also carries it.
 */
using System;

namespace Galbenia.Web.ORM
{
    /// <summary>
    /// 指定实体对应的数据表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public sealed class TableAttribute : Attribute
    {
        public TableAttribute()
        {
        }

        public TableAttribute(string tableName)
        {
            TableName = tableName;
        }

        /// <summary>
        /// 表名，为空时由类型名得出
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 表的记录是否缓存
        /// </summary>
        public bool IsCached { get; set; }
    }
}
