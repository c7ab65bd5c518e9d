namespace Galbenia.Serialization.Xml
{
    /// <summary>Given to IValidation.Validate while a deserialized object checks itself.</summary>
    public partial class ValidationHelper
    {
    }
}
