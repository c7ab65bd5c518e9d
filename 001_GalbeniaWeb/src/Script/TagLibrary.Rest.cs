using System;

namespace Galbenia.Web.Script
{
    public partial class TagLibrary
    {
        /// <summary>Registers the type under its class name.</summary>
        protected void RegisterTag(Type type)
        {
            RegisterTag(type.Name, type);
        }
    }
}
