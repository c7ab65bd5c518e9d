using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ConfigGuide;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace DataConfig.Tests
{
    /// <summary>
    /// Step 5 after steps 1-4, with the program's files where the wizard looks for them: Local.ini
    /// and UpdateDataBase.sql beside the exe, the site's Program\bin one folder up.
    /// </summary>
    public class Step5Tests : IClassFixture<StandIn>, IDisposable
    {
        /// <summary>
        /// The trailing '/' is cut so GetDirectoryName returns the parent folder, beside which
        /// Program sits; with the slash it would return the folder itself.
        /// </summary>
        static readonly string AppFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        static readonly string ProgramFolder = Path.Combine(Path.GetDirectoryName(AppFolder), "Program");
        static readonly string Script = Path.Combine(AppFolder, "UpdateDataBase.sql");
        readonly StandIn standIn;
        /// <summary>
        /// A fresh upgrade folder per test, so main.ini and the IIS config start the same each
        /// time.
        /// </summary>
        readonly string upgrade = Directory.CreateDirectory(Path.Combine(Host.Root, "upgrade-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string iisConfig;

        public Step5Tests(StandIn standIn)
        {
            this.standIn = standIn;
            // Every test starts with the InetStp key and its MajorVersion value present.
            Host.Iis(2);
            Directory.CreateDirectory(Path.Combine(ProgramFolder, "bin"));
            // UPGRADE_PATH is where the wizard finds main.ini; the missing-Local.ini test deletes
            // this file.
            File.WriteAllText(Path.Combine(AppFolder, "Local.ini"), "[TOLLPATH]\r\nUPGRADE_PATH=" + upgrade + "\r\n");
            // An existing app the wizard must keep, ahead of the one it adds.
            File.WriteAllText(Path.Combine(upgrade, "main.ini"),
                "[ALL]\r\nDALTETEC_APPS=[{\"AppPoolName\":\"Other\",\"WebAppName\":\"Other\",\"DirectoryPath\":\"/srv/other\",\"VirDirName\":\"Other\"}]\r\nVERSION=1.0\r\n");
            // IIS as it stands before: a pool and a site of the name the wizard will use, and the ISAPI/CGI list.
            iisConfig = Path.Combine(upgrade, "applicationHost.config");
            File.WriteAllText(iisConfig, @"<configuration>
  <system.applicationHost>
    <applicationPools>
      <add name=""SyncSite"" managedRuntimeVersion=""v2.0"" />
      <add name=""Other"" managedRuntimeVersion=""v4.0"" />
    </applicationPools>
    <sites>
      <site name=""SyncSite"" id=""7""><application path=""/"" applicationPool=""SyncSite""><virtualDirectory path=""/"" physicalPath=""/old"" /></application></site>
      <site name=""Other"" id=""2""><application path=""/"" applicationPool=""Other""><virtualDirectory path=""/"" physicalPath=""/srv/other"" /></application></site>
    </sites>
  </system.applicationHost>
  <system.webServer>
    <security>
      <isapiCgiRestriction>
        <add path=""aspnet_isapi.dll"" allowed=""false"" groupId=""ASP.NET v4.0.30319"" description=""ASP.NET v4.0.30319"" />
        <add path=""x86\aspnet_isapi.dll"" allowed=""false"" groupId=""ASP.NET v4.0.30319"" description=""ASP.NET v4.0.30319(32 - bit)"" />
        <add path=""v2.0\aspnet_isapi.dll"" allowed=""false"" groupId=""ASP.NET v2.0.50727"" description=""ASP.NET v2.0.50727"" />
      </isapiCgiRestriction>
    </security>
  </system.webServer>
</configuration>");
            // Set for the whole test process; Dispose clears it so other test classes don't see
            // this file.
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", iisConfig);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", null);
            File.Delete(Path.Combine(AppFolder, "Local.ini"));
            Directory.Delete(ProgramFolder, true);
        }

        /// <summary>Steps 1-4 on the stand-in's CaiMao set, then the worker; the messages step 5 showed.</summary>
        List<string> RunToTheEnd(Wizard wizard)
        {
            // Steps 1 and 2 must report no messages; step 3 then takes the site name and port.
            Assert.Empty(StepTests.Connect(wizard, standIn));
            Assert.Empty(wizard.Next());
            wizard.Set("txtVDName", "SyncSite");
            wizard.Set("txtVDPort", "9600");
            Assert.Empty(wizard.Next());
            // This Next starts step 5's worker; its return is ignored, and the worker's messages
            // are read from wizard.Messages at the end.
            wizard.Next();
            // Waits for the worker to enable btnComplete, then the guide label must show the
            // completed text.
            Wizard.Until(() => wizard.Read(() => wizard.Control<Button>("btnComplete").Enabled) ? "" : null, 60);
            Assert.Equal("配置完成", wizard.Read(() => wizard.Control<Label>("lblGuide").Text));
            return wizard.Messages;
        }

        static string ConnectionString(StandIn standIn) => "Data Source=" + standIn.Server.DataSource + ";User ID=sa;Password=" + SqlServerStandInProcess.Password + ";Initial Catalog=CM_DEMO;Persist Security Info=True";

        bool HasVersionTable()
        {
            using (var connection = new SqlConnection(standIn.Server.ConnectionString("CM_DEMO")))
            {
                connection.Open();
                // OBJECT_ID gives NULL when no user table of that name exists; ISNULL turns that
                // into -1.
                return new SqlCommand("SELECT ISNULL(OBJECT_ID('DaltetecVersion','U'),-1)", connection).ExecuteScalar().ToString() != "-1";
            }
        }

        static XmlElement Element(XmlNode doc, string xpath) => (XmlElement)doc.SelectSingleNode(xpath);

        [Fact]
        public void StepFiveSetsUpTheSite()
        {
            using (var wizard = Wizard.Start())
            {
                List<string> messages = RunToTheEnd(wizard);
                // Only the Windows host's part fails here: Mono has no system folder, so the Temp ACL step throws
                // and the wizard reports the site as not fully configured.
                Assert.Single(messages);
                Assert.Equal("网站配置未完成：", wizard.Read(() => wizard.Control<Label>("labelMessage").Text));

                byte[] bat = File.ReadAllBytes(Path.Combine(ProgramFolder, "bin", "DBConfig.bat"));
                // XOR with 0x80 is its own inverse, so applying it to each byte gives back the
                // written text.
                Assert.Equal(ConnectionString(standIn), Encoding.Default.GetString(bat.Select(b => (byte)(b ^ 0x80)).ToArray()));

                string line = File.ReadAllLines(Path.Combine(upgrade, "main.ini")).Single(l => l.StartsWith("DALTETEC_APPS="));
                JArray apps = JArray.Parse(line.Substring("DALTETEC_APPS=".Length));
                // The existing Other entry stays first and SyncSite is appended, pointing at the
                // Program folder.
                Assert.Equal(new[] { "Other", "SyncSite" }, apps.Select(a => (string)a["WebAppName"]));
                Assert.Equal(new JObject { ["AppPoolName"] = "SyncSite", ["WebAppName"] = "SyncSite", ["DirectoryPath"] = ProgramFolder, ["VirDirName"] = "SyncSite" }, apps[1]);

                Assert.True(HasVersionTable());

                var doc = new XmlDocument();
                doc.Load(iisConfig);
                const string host = "/configuration/system.applicationHost/";
                // Still two pools: the existing SyncSite pool is updated in place, its v2.0
                // runtime replaced, not added a second time.
                Assert.Equal(2, doc.SelectNodes(host + "applicationPools/add").Count);
                XmlElement pool = Element(doc, host + "applicationPools/add[@name='SyncSite']");
                // Expected pool settings in order: runtime, 32-bit on 64-bit, pipeline mode, start
                // mode, periodic restart time, idle timeout and identity.
                Assert.Equal(new[] { "v4.0", "true", "Integrated", "AlwaysRunning", "1.00:00:00", "00:00:00", "LocalSystem" },
                    new[] { pool.GetAttribute("managedRuntimeVersion"), pool.GetAttribute("enable32BitAppOnWin64"), pool.GetAttribute("managedPipelineMode"),
                        pool.GetAttribute("startMode"), Element(pool, "recycling/periodicRestart").GetAttribute("time"),
                        Element(pool, "processModel").GetAttribute("idleTimeout"), Element(pool, "processModel").GetAttribute("identityType") });
                // Likewise still two sites; SyncSite now binds port 9600 on all addresses.
                Assert.Equal(2, doc.SelectNodes(host + "sites/site").Count);
                XmlElement site = Element(doc, host + "sites/site[@name='SyncSite']");
                Assert.Equal("*:9600:", Element(site, "bindings/binding[@protocol='http']").GetAttribute("bindingInformation"));
                XmlElement root = Element(site, "application[@path='/']");
                // The root application must auto-start and preload through provider QQDZJJ, with
                // its virtual directory moved from /old to the Program folder.
                Assert.Equal(new[] { "SyncSite", "true", "true", "QQDZJJ", ProgramFolder },
                    new[] { root.GetAttribute("applicationPool"), root.GetAttribute("serviceAutoStartEnabled"), root.GetAttribute("preloadEnabled"),
                        root.GetAttribute("serviceAutoStartProvider"), Element(root, "virtualDirectory[@path='/']").GetAttribute("physicalPath") });
                Assert.Equal("SellaTix.ProcessHostPreloadClient,SellaTix", Element(doc, host + "serviceAutoStartProviders/add[@name='QQDZJJ']").GetAttribute("type"));
                // The two v4.0 ISAPI entries become allowed; the v2.0 entry stays disallowed.
                Assert.Equal(new[] { "true", "true", "false" },
                    doc.SelectNodes("/configuration/system.webServer/security/isapiCgiRestriction/add").Cast<XmlElement>().Select(e => e.GetAttribute("allowed")));

                // What the worker doesn't reach on Mono: the IE zone settings and the desktop shortcut.
                string zone = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3";
                // A fresh key (HOME is the tests' own, see test.runsettings); it stays, as Mono saves it later.
                Registry.CurrentUser.DeleteSubKeyTree(zone, false);
                Registry.CurrentUser.CreateSubKey(zone).Close();
                // SetIESecurity is called directly; it must report success and set these four
                // values in the fresh key.
                Assert.True(FormMain.SetIESecurity());
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(zone))
                    Assert.Equal(new object[] { 1, 0, 0, 0x00011000 }, new[] { "1001", "1803", "2200", "CurrentLevel" }.Select(n => key.GetValue(n)));

                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string lnk = Path.Combine(desktop, "全渠道业务同步中心SyncSite.lnk");
                // CreateStartShortcut is private, so it is reached by reflection and run through
                // wizard.Read.
                wizard.Read(() => typeof(FormMain).GetMethod("CreateStartShortcut", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard.Form, null));
                try
                {
                    // The .lnk stores its URL as UTF-16, so the bytes are decoded that way before
                    // searching.
                    Assert.Contains("http://localhost:9600/Default.gspx", Encoding.Unicode.GetString(File.ReadAllBytes(lnk)));
                }
                finally
                {
                    // The shortcut lands on a desktop shared by every run, so it is removed even
                    // when the assertion fails.
                    File.Delete(lnk);
                }
            }
        }

        [Fact]
        public void AMissingLocalIniStopsTheSequence()
        {
            // Without Local.ini the wizard cannot find the upgrade folder.
            File.Delete(Path.Combine(AppFolder, "Local.ini"));
            string ini = File.ReadAllText(Path.Combine(upgrade, "main.ini")), iis = File.ReadAllText(iisConfig);
            using (var wizard = Wizard.Start())
            {
                Assert.Equal(new[] { "升级程序安装失败，请重新安装程序" }, RunToTheEnd(wizard));
                // DBConfig.bat is still written, so that part runs before the Local.ini check,
                // while main.ini and the IIS config stay exactly as set up: nothing after the
                // check runs.
                Assert.True(File.Exists(Path.Combine(ProgramFolder, "bin", "DBConfig.bat")));
                Assert.Equal(ini, File.ReadAllText(Path.Combine(upgrade, "main.ini")));
                Assert.Equal(iis, File.ReadAllText(iisConfig));
            }
        }

        [Fact]
        public void AMissingScriptIsReportedAndTheSiteStillSetUp()
        {
            // UpdateDataBase.sql beside the exe is shared by every test, so its bytes are kept and
            // written back in finally.
            byte[] script = File.ReadAllBytes(Script);
            File.Delete(Script);
            try
            {
                using (var wizard = Wizard.Start())
                {
                    List<string> messages = RunToTheEnd(wizard);
                    // The missing script comes first, then one more, as many as the full run
                    // gives.
                    Assert.Equal(2, messages.Count);
                    Assert.Equal("数据库脚本不存在，请确认安装正确", messages[0]);
                    var doc = new XmlDocument();
                    doc.Load(iisConfig);
                    // "*:9600:" split on ':' gives 9600 at index 1: the site was still set up
                    // after the script was reported missing.
                    Assert.Equal("9600", Element(doc, "//site[@name='SyncSite']/bindings/binding").GetAttribute("bindingInformation").Split(':')[1]);
                }
            }
            finally
            {
                File.WriteAllBytes(Script, script);
            }
        }
    }
}
