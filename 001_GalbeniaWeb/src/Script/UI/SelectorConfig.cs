/*
 * Keeps selector settings in JSON files named from the hash code of an identifying string.
 */
using System;
using System.IO;
using System.Security.Principal;
using Galbenia;
using Galbenia.Common;
using Galbenia.Configuration;
using Galbenia.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Script.UI
{
    // 选择框的配置
    internal static class SelectorConfig
    {
        // 通过 elementId 取配置信息
        internal static IHashObject LoadData(string gridid)
        {
            IHashObject data = new SelectorConfigJsonFileStore().LoadData<HashObject>(gridid.GetHashCode().ToString());
            return data;
        }

        // 通过 form 的 HashCode 作为配置文件标识
        internal static void SaveData(HashObject data)
        {
            // Saved under the hash of the "form" entry, so LoadData finds it only when given a
            // string that hashes the same, such as the same form id.
            new SelectorConfigJsonFileStore().SaveData(data["form"].GetHashCode().ToString(), data);
        }

        // 通过 elementId 删除用户设置信息
        internal static void RemoveData( string elementId )
        {
            // Computes the same file name LoadData would use for this id and deletes that file if
            // it exists.
            string configKey = new SelectorConfigJsonFileStore().GetConfigFilename(
                elementId.GetHashCode().ToString());
            if ( File.Exists( configKey ) )
            {
                File.Delete( configKey );
            }
        }
    }
}
