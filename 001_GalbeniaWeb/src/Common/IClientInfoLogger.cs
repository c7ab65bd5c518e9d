/*
 * Declares a receiver for client environment data posted as a HashObject.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 记录客户端上报的环境信息
    /// </summary>
    public interface IClientInfoLogger
    {
        void LogClientInfo(HashObject data);
    }
}
