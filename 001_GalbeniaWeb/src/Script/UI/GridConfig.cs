/*
 * Locates and uses the store that keeps per-user grid layouts. The static constructor parses the
 * app setting Galbenia.ConfigStoreProviderType into a class prefix and an assembly name, which
 * FormConfig and PanelConfig also read to load their own stores. CreateDefaultStore builds a
 * provider from that setting or falls back to the JSON file store, but only RegisterStoreProvider
 * makes a provider current. Until then LoadData returns null and SaveData throws. RemoveGridConfig
 * deletes a page's grid file directly through the file-store naming scheme.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;
using System.Text;
using System.IO;
using Galbenia.Common;
using Galbenia;
using Galbenia.Configuration;
using Galbenia.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 表格配置
    /// </summary>
    public static class GridConfig
    {
        private static IGridConfigStoreProvider storeProvider;
        /// <summary>
        /// Set only by CreateDefaultStore when an external store is configured; FormConfig and
        /// PanelConfig pass it to their stores, so they get null if first used before that call.
        /// </summary>
        internal static string UserIdSessionVarName;
        internal static string ClassName;
        internal static string AssemblyName;

        static GridConfig()
        {
            string fullName = AppSettings.GetString("Galbenia.ConfigStoreProviderType");
            if (string.IsNullOrEmpty(fullName)) return;

            string[] a = fullName.Split(',');
            // A value without a comma leaves both names null, which sends GridConfig, FormConfig
            // and PanelConfig to their JSON file stores.
            if (a.Length < 2) return;

            // Example: "Ns.Stores,NsAssembly" gives ClassName "Ns.Stores" and AssemblyName
            // "NsAssembly"; the parts are not trimmed and any part after the second is ignored.
            ClassName = a[0];
            AssemblyName = a[1];
        }

        // 通常外部扩展的Grid配置保存程序在Dll组件初始化时调用此方法
        public static void RegisterStoreProvider( IGridConfigStoreProvider provider )
        {
            if ( provider == null )
                throw new ArgumentNullException( "storeProvider" );

            storeProvider = provider;
        }

        public static IGridConfigStoreProvider CreateDefaultStore( string userIdSessionVarName )
        {
            try
            {
                // The configured type is the prefix plus ".GridConfigStore", created with the
                // session variable name as its single constructor argument.
                if ( !string.IsNullOrEmpty( AssemblyName ) && !string.IsNullOrEmpty( ClassName ) )
                {
                    UserIdSessionVarName = userIdSessionVarName;
                    Assembly a = AssemblyManager.GetAssembly(AssemblyName);

                    Type type = AssemblyManager.GetType(a, ClassName + ".GridConfigStore");
                    return Activator.CreateInstance(type, userIdSessionVarName) as IGridConfigStoreProvider;
                }
            }
            catch ( Exception )
            {
                // Any failure to load or construct the type is swallowed here, asserting only in
                // debug builds, and the JSON file store is returned instead.
                Debug.Assert( false );
            }
            // Also reached when no external store is configured; the caller must still pass the
            // result to RegisterStoreProvider.
            return new GridConfigJsonFileStore( userIdSessionVarName );
        }

        public static GridConfigData LoadData( string gridId )
        {
            if ( storeProvider != null )
                return storeProvider.LoadData( gridId );
            return null;
        }

        // 保存Grid配置
        internal static void SaveData( string gridId, GridConfigData data )
        {
            // Thrown when no provider has been registered yet.
            if ( storeProvider == null ) throw new Exception( "请先在DLL初始化时调用 Galbenia.Web.Script.UI.RegisterStoreProvider" );
            storeProvider.SaveData( gridId, data );
        }

        // 删除某页面的某grid的配置信息
        public static void RemoveGridConfig<TPage>( object userId,string gridId )
            where TPage : Page
        {
            if ( userId == null ) {
                throw new ArgumentNullException( "userId" );
            }

            if ( string.IsNullOrEmpty( gridId ) )
            {
                throw new ArgumentNullException("gridId");
            }

            string cFormOrGrid = "grid";
            string menuId = null;
            string scope = userId == null ? null : userId.ToString();
            // Example: a page whose full name hashes to "H", with gridId "g1", gives configId
            // "H_g1_0".
            string configId = StringUtils.GetHashCode( typeof( TPage ).FullName ) +
                "_" + gridId + "_" + 0;

            string configKey;
            // Only the JSON file store's path is computed, with kind "grid", no menu id and the
            // user id string as scope, so a registered external provider's data is not touched.
            string filename = UIConfigJsonFileStoreBase.GetConfigFilename( cFormOrGrid, menuId, scope,
                configId, out configKey );

            // A missing file is not an error; nothing happens.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }
    }
}
