/*
 * Wraps the PropertyInfo that EntityMetadata maps a name to; one instance may serve both the field
 * name and the property name.
 */
using System.Reflection;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// 实体属性与数据库字段的对应
    /// </summary>
    internal sealed class PropertyMeta
    {
        public PropertyMeta(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;
        }

        public PropertyInfo PropertyInfo { get; private set; }
    }
}
