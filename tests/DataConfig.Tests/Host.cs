using System;
using System.IO;
using Microsoft.Win32;
using Tests.Shared;

namespace DataConfig.Tests
{
    /// <summary>What the tests set up around the wizard: Mono's file registry and the SQL Server stand-in.</summary>
    static class Host
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "DataConfig.Tests.work");
        public static readonly string TestData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static readonly string ShippedData = Path.Combine(SqlServerStandInProcess.RepoRoot(), "stubs", "SqlServerStandIn", "data");

        static Host()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            // Mono reads HKEY_LOCAL_MACHINE from this folder; it is read once, at the first registry use.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        /// <summary>0: no HKLM\SOFTWARE\Microsoft\InetStp, 1: the key without values, 2: the key with MajorVersion.</summary>
        public static void Iis(int state)
        {
            const string inetStp = @"SOFTWARE\Microsoft\InetStp";
            if (state == 0)
            {
                Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(inetStp))
            {
                if (state == 2) key.SetValue("MajorVersion", 10);
                else key.DeleteValue("MajorVersion", false);
                // Mono saves a changed key later, from a timer, unless told now.
                key.Flush();
            }
        }
    }

    public sealed class StandIn : IDisposable
    {
        public readonly SqlServerStandInProcess Server = SqlServerStandInProcess.Start(Host.ShippedData, Host.TestData);

        public void Dispose() => Server.Dispose();
    }
}
