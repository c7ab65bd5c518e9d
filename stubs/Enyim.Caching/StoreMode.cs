// Stand-in for the Enyim memcached client (not served): the store modes its Store takes.
namespace Enyim.Caching.Memcached
{
    public enum StoreMode
    {
        /// <summary>Store only when the key exists.</summary>
        Replace,
        /// <summary>Store in any case.</summary>
        Set
    }
}
