using Microsoft.Web.Administration;
using Microsoft.Win32;
using System;
using System.DirectoryServices;

namespace SellaTix.Upgrade.Utils
{
    internal static class IisHelper
    {
        /// <summary>
        /// Trimmed into every ADSI path that the methods below build.
        /// </summary>
        private static string host = "localhost";
        /// <summary>
        /// Reads the majorversion value under HKLM software\microsoft\inetstp. It returns an empty
        /// string when the key or value is absent, or when reading fails; a failure is written to
        /// the console.
        /// </summary>
        private static String GetIISVersionPrivate()
        {
            string iisVersion = string.Empty;
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("software\\microsoft\\inetstp");
                if (null != registryKey)
                {
                    iisVersion = registryKey.GetValue("majorversion", string.Empty)?.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetIISVersionPrivate异常:{0}", ex.Message));
            }
            return iisVersion;
        }
        /// <summary>
        /// First asks the ADSI W3SVC/INFO node for MajorIISVersionNumber, and falls back to the
        /// registry when that value is empty or the ADSI lookup throws. The result is a major
        /// version such as "7", or empty if both sources fail.
        /// </summary>
        public static string GetIISVersion()
        {
            string iisVersion = string.Empty;
            try
            {
                DirectoryEntry w3svc = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/INFO", host?.Trim()));
                iisVersion = w3svc.Properties["MajorIISVersionNumber"]?.Value?.ToString();
                if (string.IsNullOrEmpty(iisVersion))
                {
                    // The registry reader already catches its own errors, so this inner guard only
                    // swallows anything that escapes it.
                    try { iisVersion = GetIISVersionPrivate(); } catch { }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetIISVersion异常:{0}", ex.Message));
                iisVersion = GetIISVersionPrivate();
            }
            return iisVersion;
        }
        /// <summary>
        /// Returns the pool's state, or Unknown when no pool matches the name. On the ADSI path,
        /// pool names are compared case-insensitively, and the numeric AppPoolState is mapped as 1
        /// Starting, 2 Started, 3 Stopping, 4 Stopped, and anything else Unknown.
        /// </summary>
        public static ObjectState AppPoolState(string appPoolName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/AppPools", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    if (childOfMySelf.Name.Equals(appPoolName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            // A missing value converts to 0 and so maps to Unknown. If reading or
                            // converting throws, the empty catch moves on to the remaining
                            // children, and the method ends with Unknown.
                            int state = Convert.ToInt32(childOfMySelf.Properties["AppPoolState"].Value);
                            switch (state)
                            {
                                case 1:
                                    return ObjectState.Starting;
                                case 2:
                                    return ObjectState.Started;
                                case 3:
                                    return ObjectState.Stopping;
                                case 4:
                                    return ObjectState.Stopped;
                                default:
                                    return ObjectState.Unknown;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                // A missing pool gives null here, so the state is read only for a pool that
                // exists.
                if (serverManager.ApplicationPools[appPoolName] != null)
                {
                    return serverManager.ApplicationPools[appPoolName].State;
                }
            }
            return ObjectState.Unknown;
        }

        /// <summary>
        /// On the ADSI path, Stop is invoked on the first pool whose name matches
        /// case-insensitively; it is committed and closed, and the method returns at once. When no
        /// pool matches, nothing happens.
        /// </summary>
        public static void AppPoolStop(string appPoolName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/AppPools", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    if (childOfMySelf.Name.Equals(appPoolName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        childOfMySelf.Invoke("Stop", null);
                        childOfMySelf.CommitChanges();
                        childOfMySelf.Close();
                        return;
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                if (serverManager.ApplicationPools[appPoolName] != null)
                {
                    serverManager.ApplicationPools[appPoolName].Stop();
                    serverManager.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Mirrors AppPoolStop with Start on both paths.
        /// </summary>
        public static void AppPoolStart(string appPoolName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/AppPools", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    if (childOfMySelf.Name.Equals(appPoolName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        childOfMySelf.Invoke("Start", null);
                        childOfMySelf.CommitChanges();
                        childOfMySelf.Close();
                        return;
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                if (serverManager.ApplicationPools[appPoolName] != null)
                {
                    serverManager.ApplicationPools[appPoolName].Start();
                    serverManager.CommitChanges();
                }
            }
        }

        /// <summary>
        /// On the ADSI path, sites are matched by their ServerComment text with a case-sensitive
        /// comparison. The loop does not stop at the first match, so every site carrying that
        /// comment is stopped, and no CommitChanges is issued. On the ServerManager path the lookup
        /// uses the site name.
        /// </summary>
        public static void WebSiteStop(string webSiteName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    // Children that are not web server nodes are skipped.
                    if (childOfMySelf.SchemaClassName == "IIsWebServer")
                    {
                        // Sites with no ServerComment are skipped so that ToString is never called
                        // on null.
                        if (childOfMySelf.Properties["ServerComment"].Value != null)
                        {
                            if (childOfMySelf.Properties["ServerComment"].Value.ToString() == webSiteName)
                            {
                                childOfMySelf.Invoke("Stop", null);
                            }
                        }
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                if (serverManager.Sites[webSiteName] != null)
                {
                    serverManager.Sites[webSiteName].Stop();
                    serverManager.CommitChanges();
                }
            }
        }
        /// <summary>
        /// Maps ServerState values 1 to 4 the same way AppPoolState does. The first site whose
        /// ServerComment matches decides the result, and a read or conversion failure returns
        /// Unknown at once instead of moving on to later sites.
        /// </summary>
        public static ObjectState WebSiteState(string webSiteName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    if (childOfMySelf.SchemaClassName == "IIsWebServer")
                    {
                        if (childOfMySelf.Properties["ServerComment"].Value != null)
                        {
                            if (childOfMySelf.Properties["ServerComment"].Value.ToString() == webSiteName)
                            {
                                try
                                {
                                    int state = Convert.ToInt32(childOfMySelf.Properties["ServerState"].Value);
                                    switch (state)
                                    {
                                        case 1:
                                            return ObjectState.Starting;
                                        case 2:
                                            return ObjectState.Started;
                                        case 3:
                                            return ObjectState.Stopping;
                                        case 4:
                                            return ObjectState.Stopped;
                                        default:
                                            return ObjectState.Unknown;
                                    }
                                }
                                catch
                                {
                                    return ObjectState.Unknown;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                if (serverManager.Sites[webSiteName] != null)
                {
                    return serverManager.Sites[webSiteName].State;
                }
            }
            return ObjectState.Unknown;
        }

        /// <summary>
        /// Mirrors WebSiteStop with Start, including starting every site whose comment matches on
        /// the ADSI path.
        /// </summary>
        public static void WebSiteStart(string webSiteName, string v = "7")
        {
            if (v == "6")
            {
                DirectoryEntry mySelf = new DirectoryEntry(string.Format("IIS://{0}/W3SVC", host?.Trim()));
                foreach (DirectoryEntry childOfMySelf in mySelf.Children)
                {
                    if (childOfMySelf.SchemaClassName == "IIsWebServer")
                    {
                        if (childOfMySelf.Properties["ServerComment"].Value != null)
                        {
                            if (childOfMySelf.Properties["ServerComment"].Value.ToString() == webSiteName)
                            {
                                childOfMySelf.Invoke("Start", null);
                            }
                        }
                    }
                }
            }
            else
            {
                ServerManager serverManager = new ServerManager();
                if (serverManager.Sites[webSiteName] != null)
                {
                    serverManager.Sites[webSiteName].Start();
                    serverManager.CommitChanges();
                }
            }
        }
    }
}
