namespace Galbenia.Common
{
    /// <summary>A property's value as read by ReflectionUtils.FindProp.</summary>
    public partial class PropValue
    {
        public PropValue(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
