/*
 * Picks, on first use, the store that loads and saves form layouts and forwards LoadData and
 * SaveData to it. When GridConfig has parsed an external provider setting, the store is the type
 * named by its class prefix plus ".FormConfigStore", loaded from that assembly. Otherwise it is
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
    // 表单配置的加载和保存
    internal static class FormConfig
    {
        private static IUIConfigStoreProvider storeProvider;

        static FormConfig()
        {
            // 如果外部有设置 GridConfigStore，则自动使用它的登录存储信息
            if ( !string.IsNullOrEmpty( GridConfig.AssemblyName ) &&
                 !string.IsNullOrEmpty( GridConfig.ClassName ) )
            {
                Assembly a = AssemblyManager.GetAssembly(GridConfig.AssemblyName);
                Type type = AssemblyManager.GetType(a,GridConfig.ClassName + ".FormConfigStore");
                // Receives GridConfig.UserIdSessionVarName as it stands when FormConfig is first
                // used; an exception here surfaces as TypeInitializationException and leaves
                // FormConfig unusable.
                storeProvider = Activator.CreateInstance(type,GridConfig.UserIdSessionVarName) as IUIConfigStoreProvider;
            }
            else
                storeProvider = new FormConfigJsonFileStore();
        }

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
