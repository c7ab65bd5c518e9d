/*
 * Stores one shared correlative-action configuration as a JSON file under the fixed id "0" and
 * keeps a client-side cache of it in step. Register must run once so the cache key has a provider,
 * which rereads the file through LoadData. SaveData writes the file first and then invalidates the
 * key, so the next client request gets the new data rather than the old copy.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 记录相关操作的配置文件保存和重新加载
    /// </summary>
    internal static class CorrelativeActionConfig
    {
        private const string configId = "0";
        private const string cacheKey = "__CorrelativeActionConfig";

        // 取配置信息
        internal static HashObject LoadData()
        {
            return new CorrelativeActionConfigJsonFileStore().LoadData<HashObject>(configId);
        }

        // 保存配置信息
        internal static void SaveData( HashObject data )
        {
            new CorrelativeActionConfigJsonFileStore().SaveData( configId, data );
            Settings.InvalidateClientCache(cacheKey);
        }

        internal static void Register()
        {
            Settings.RegisterClientCacheProvider( cacheKey, new CorrelativeActionConfigCacheProvider() );
        }

        private class CorrelativeActionConfigJsonFileStore : UIConfigJsonFileStore
        {
            public CorrelativeActionConfigJsonFileStore() : base("correlative") { }
        }

        private class CorrelativeActionConfigCacheProvider : IClientCacheProvider
        {
            public object GetData()
            {
                return CorrelativeActionConfig.LoadData();
            }
        }
    }
}
