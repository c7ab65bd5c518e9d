using System;

namespace Galbenia.Common
{
    public static partial class SystemInfo
    {
        /// <summary>The application's folder (the site's root under ASP.NET).</summary>
        public static string AppBasePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
