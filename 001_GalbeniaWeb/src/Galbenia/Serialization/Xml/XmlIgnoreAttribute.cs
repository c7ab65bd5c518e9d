using System;

namespace Galbenia.Serialization.Xml
{
	/// <summary>
	/// 指明 Xml 序列化时应忽略对象的该属性。
	/// </summary>
    [AttributeUsage(AttributeTargets.Property)]
	public class XmlIgnoreAttribute : Attribute
	{
		/// <summary>
		/// 初始化 <see cref="XmlIgnoreAttribute"/> 实例。
		/// </summary>
		public XmlIgnoreAttribute()
		{
		}
	}
}
