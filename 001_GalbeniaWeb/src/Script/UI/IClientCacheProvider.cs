namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Gives the data a client cache entry holds.
    /// </summary>
    public interface IClientCacheProvider
    {
        object GetData();
    }
}
