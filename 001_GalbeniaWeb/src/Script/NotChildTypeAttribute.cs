using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Tag types a tag refuses as children, even when its ChildType list would take them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public partial class NotChildTypeAttribute : Attribute
    {
        private readonly Type[] types;

        public NotChildTypeAttribute(params Type[] types)
        {
            this.types = types ?? new Type[0];
        }

        public Type[] Types { get { return types; } }
    }
}
