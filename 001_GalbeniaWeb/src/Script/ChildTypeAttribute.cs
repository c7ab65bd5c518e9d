using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The tag types a tag takes as children; an empty list takes any. TypeName names them in the
    /// error message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public partial class ChildTypeAttribute : Attribute
    {
        private readonly Type[] types;

        public ChildTypeAttribute(params Type[] types)
        {
            this.types = types ?? new Type[0];
        }

        public Type[] Types { get { return types; } }

        public string TypeName { get; set; }
    }
}
