using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Web.Common;
using Galbenia.Web.Script.Actions;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The framework's settings and plug-ins, set by the site at start-up (Global.asax or a
    /// module); the values here are the defaults.
    /// </summary>
    public static partial class Settings
    {
        private static readonly Dictionary<string, IClientCacheProvider> clientCacheProviders = new Dictionary<string, IClientCacheProvider>();
        private static readonly Dictionary<string, int> clientCacheVersions = new Dictionary<string, int>();

        static Settings()
        {
            ClientSettings = new HashObject();
            DecimalPrecision = 18;
            DecimalScale = 2;
            GridDefaultShowQueryTips = true;
            GridPagerDefaultShowGotoButton = true;
            GridPagerDefaultShowRefreshButton = true;
            DbPagerDataSourceRoundValueForSummary = true;
            // Paged tables sort in memory unless a source, for a large table, sorts in its SQL.
            DbPagerDataSourceDefaultUseMemorySort = true;
            ClientWidthContextName = "ClientWidth";
            ProfileKeySessionVarName = "UserId";
            WebExportMode = WebExportMode.NPOI;
        }

        /// <summary>Sent to the client on page load (Sys.Application.initialize).</summary>
        public static IHashObject ClientSettings { get; set; }

        /// <summary>When set, a page first shows a loading text and keeps its rendered HTML for reuse.</summary>
        public static bool GspxResolveCache { get; set; }

        public static int DecimalPrecision { get; set; }
        public static int DecimalScale { get; set; }
        public static int GridPagerDefaultMaxPageSize { get; set; }
        public static bool GridDefaultSavedQueryParams { get; set; }
        public static bool GridDefaultShowQueryTips { get; set; }
        public static bool GridPagerDefaultShowGotoButton { get; set; }
        public static bool GridPagerDefaultShowRefreshButton { get; set; }
        public static bool GridPagerDropDownNumericButton { get; set; }
        public static bool DbPagerDataSourceDefaultUseMemorySort { get; set; }
        public static bool DbPagerDataSourceRoundValueForSummary { get; set; }

        /// <summary>The page variable that holds the client's window width.</summary>
        public static string ClientWidthContextName { get; set; }

        /// <summary>The session variable whose value keys a user's stored UI settings.</summary>
        public static string ProfileKeySessionVarName { get; set; }

        public static WebExportMode WebExportMode { get; set; }
        public static string PrintProductName { get; set; }
        public static bool AllPrintUseService { get; set; }
        public static bool UseGalbeniaReport { get; set; }

        public static IHelpManager HelpManager { get; set; }
        public static IConfigIdCreator IConfigIdCreator { get; set; }
        public static ILanguage ILanguage { get; set; }
        public static IMethodIntercept MethodIntercept { get; set; }
        public static IMethodResultIntercept MethodResultIntercept { get; set; }

        /// <summary>Called with the target, method, arguments and exception when a web method throws.</summary>
        public static Action<object, MethodInfo, object[], Exception> MethodException { get; set; }

        public static IReportConfigInit ReportConfig { get; set; }
        public static IReportInit ReportInit { get; set; }
        public static IClientSpeedLogger ClientSpeedLogger { get; set; }
        public static IClientInfoLogger ClientInfoLogger { get; set; }

        /// <summary>Registers the provider of the client-cached data under the key (a key registered again is replaced).</summary>
        public static void RegisterClientCacheProvider(string key, IClientCacheProvider provider)
        {
            lock (clientCacheProviders)
            {
                clientCacheProviders[key] = provider;
            }
        }

        /// <summary>Marks the key's data as changed: its version goes up, so clients load it again.</summary>
        public static void InvalidateClientCache(string key)
        {
            lock (clientCacheProviders)
            {
                int version;
                clientCacheVersions.TryGetValue(key, out version);
                clientCacheVersions[key] = version + 1;
            }
        }
    }
}
