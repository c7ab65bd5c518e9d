using System.Reflection;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// 实体属性与数据库字段的对应
    /// </summary>
    internal sealed class PropertyMeta
    {
        public PropertyMeta(string fieldName, PropertyInfo propertyInfo)
        {
            FieldName = fieldName;
            PropertyInfo = propertyInfo;
        }

        public string FieldName { get; private set; }

        public PropertyInfo PropertyInfo { get; private set; }
    }
}
