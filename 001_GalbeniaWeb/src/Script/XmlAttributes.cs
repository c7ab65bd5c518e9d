using System.Collections.Specialized;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// 表示属性和属性值的 Xml 的配对集合。
	/// </summary>
	public class XmlAttributes : NameValueCollection
	{
		/// <summary>
		/// 初始化 <see cref="XmlAttributes"/>。
		/// </summary>
		public XmlAttributes()
		{
		}
	}
}
