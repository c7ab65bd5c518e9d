/*
 * Signature of a callback that takes a session id and an item id.
 */
namespace Galbenia.Web.Script.Internal
{
    internal delegate void RemoveSessionCacheHandler(string sessionID, string itemID);
}
