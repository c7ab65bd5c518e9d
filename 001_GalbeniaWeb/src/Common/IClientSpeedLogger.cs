/*
 * Declares a receiver for client speed data posted as a HashObject.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 记录客户端上报的速度数据
    /// </summary>
    public interface IClientSpeedLogger
    {
        void LogClientSpeed(HashObject data);
    }
}
