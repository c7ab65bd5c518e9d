/*
 * Attribute with a single flag, ServerResolve, that the constructor turns on; no AttributeUsage is
 * declared, so C# defaults apply.
 */
using System;
namespace Galbenia.Web.Script
{
    /// <summary>
    /// 保证此类型第一次被代码引用时初始化一次
    /// </summary>
    public class ResolveAttribute : Attribute
    {
        public ResolveAttribute()
        {
            ServerResolve = true;
        }

        /// <summary>
        /// 是否在服务器初始化（缺省值为true）
        /// </summary>
        public bool ServerResolve
        {
            get;
            set;
        }
    }
}
