using System.IO;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>memcached refused to store a chunk.</summary>
    internal class MemcachedIOException : IOException
    {
        public MemcachedIOException(string message) : base(message)
        {
        }
    }
}
