/*
 * Chooses, on first use, the store that holds layout panel settings and forwards loads and saves
 * to it; ListView reads saved page sizes through it. The choice follows FormConfig's rule: it
 * loads the prefix plus ".PanelConfigStore" from GridConfig's configured assembly, or else uses
 * the JSON file store.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using Galbenia;
using Galbenia.Common;
using Galbenia.Configuration;
using Galbenia.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 布局面板配置
    /// </summary>
    internal static class PanelConfig
    {
        private static IUIConfigStoreProvider storeProvider;

        static PanelConfig()
        {
            // 如果外部有设置 GridConfigStore，则自动使用它的登录存储信息
            if ( !string.IsNullOrEmpty( GridConfig.AssemblyName ) &&
                 !string.IsNullOrEmpty( GridConfig.ClassName ) )
            {
                Assembly a = AssemblyManager.GetAssembly(GridConfig.AssemblyName);
                Type type = AssemblyManager.GetType(a, GridConfig.ClassName + ".PanelConfigStore");
                // The external panel store takes two constructor arguments: the profile key
                // session variable name, then the user id session variable name.
                storeProvider = Activator.CreateInstance(type, Settings.ProfileKeySessionVarName,
                    GridConfig.UserIdSessionVarName) as IUIConfigStoreProvider;
            }
            else
                storeProvider = new PanelConfigJsonFileStore();
        }

        /// <summary>
        /// Returns null when the store yields nothing or something other than a HashObject.
        /// </summary>
        internal static HashObject LoadData( string formId )
        {
            return storeProvider.LoadData( formId ) as HashObject;
        }
        internal static void SaveData( string formId, HashObject data )
        {
            storeProvider.SaveData( formId, data );
        }
    }
}
