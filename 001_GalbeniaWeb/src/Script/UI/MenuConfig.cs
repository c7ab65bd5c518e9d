/*
 * Loads and saves a menu's settings as a JSON file keyed by the menu id, creating a new file store
 * for each call.
 */
using System.Security.Principal;
using Galbenia;
using Galbenia.Common;
using Galbenia.Configuration;
using Galbenia.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Script.UI
{
    // 菜单的配置
    internal static class MenuConfig
    {
        internal static HashObject LoadData(string menuId)
        {
            return new MenuConfigJsonFileStore().LoadData<HashObject>(menuId);
        }

        internal static void SaveData( string menuId, HashObject data )
        {
            new MenuConfigJsonFileStore().SaveData( menuId, data );
        }
    }
}
