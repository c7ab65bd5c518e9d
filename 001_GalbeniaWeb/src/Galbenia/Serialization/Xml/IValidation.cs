/*
 * Contract for objects that validate themselves through a supplied ValidationHelper.
 */
using System.Xml;

namespace Galbenia.Serialization.Xml
{
	public interface IValidation
	{
		void Validate(ValidationHelper helper);
	}
}
