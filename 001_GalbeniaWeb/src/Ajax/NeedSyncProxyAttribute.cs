using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 客户端代理为该方法生成同步调用
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NeedSyncProxyAttribute : Attribute
    {
    }
}
