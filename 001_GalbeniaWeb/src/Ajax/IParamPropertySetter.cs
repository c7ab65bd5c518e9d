/*
 * Contract receiving a property name and its value through one method, PropertySetterBeforeInvoke.
 */
namespace Galbenia.Web.Ajax
{
	public interface IParamPropertySetter
	{
		void PropertySetterBeforeInvoke(string propertyName, object value);
	}
}
