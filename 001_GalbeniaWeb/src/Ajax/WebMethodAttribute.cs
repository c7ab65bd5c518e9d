using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 标记可由客户端调用的方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebMethodAttribute : Attribute
    {
        /// <summary>
        /// 方法需要 Session
        /// </summary>
        public bool EnableSession { get; set; }

        /// <summary>
        /// 方法只读 Session
        /// </summary>
        public bool ReadOnlySession { get; set; }

        /// <summary>
        /// 方法需要登录后才能调用
        /// </summary>
        public bool NeedLogin { get; set; }
    }
}
