using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 标记 Web 服务类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class WebServiceAttribute : Attribute
    {
        /// <summary>
        /// 服务的每个方法都需要 Session
        /// </summary>
        public bool EnableSession { get; set; }
    }
}
