/*
 * Turns a posted JSON object into a new instance of the given entity type, made by reflection, so
 * the type needs a public parameterless constructor. Each value is converted to its property's
 * type through ObjectConverter, using one serializer made per call. A null input yields null, not
 * an empty entity.
 */
using System;
using System.Reflection;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 把客户端提交的数据转为数据实体
    /// </summary>
    public class DbSession
    {
        /// <summary>
        /// Each key sets the public property of the same name (case ignored); other keys are
        /// dropped.
        /// </summary>
        public object ToEntity(Type entityType, HashObject raw)
        {
            if (raw == null)
            {
                return null;
            }
            object entity = Activator.CreateInstance(entityType);
            JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
            foreach (var pair in raw)
            {
                PropertyInfo property = entityType.GetProperty(pair.Key,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                // A conversion failure names the offending key, and a null value sets a value-type
                // property to its default.
                property.SetValue(entity, ObjectConverter.ConvertObjectToType(pair.Value, property.PropertyType, serializer, pair.Key), null);
            }
            return entity;
        }
    }
}
