/*
 * Declares a single conversion of a raw deserialized value to a given type.
 */
using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 把反序列化得到的原始值转为指定类型
    /// </summary>
    public interface IObjectConverter
    {
        object ConvertObjectToType(object o, Type type);
    }
}
