/*
 * Runs the built self-upgrade program under Mono with a download folder, an install folder and an
 * optional third argument, and checks the files it leaves and how it restarts the upgrade program.
 * A recorder compiled under the upgrade program's name into the working folder stands in for it
 * and writes its arguments to args.txt, which Run waits for and returns. Each test instance works
 * in its own temp tree, deleted by Dispose.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace CallaRa.SelfUpgrade.Tests
{
    public class SelfUpgradeTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "selfupgrade-" + Guid.NewGuid().ToString("N"));
        readonly string work, download, install, argsFile;

        public SelfUpgradeTests()
        {
            work = Directory.CreateDirectory(Path.Combine(root, "work")).FullName;
            // download is not created here; each test makes it with the files it needs.
            download = Path.Combine(root, "download");
            install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            argsFile = Path.Combine(work, "args.txt");
            // A recorder named like the upgrade program: it writes the arguments it was started with.
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(work, "CallaRa.PlugInUpgrade.exe") },
                "class P { static void Main(string[] a) { System.IO.File.WriteAllText(\"args.txt\", string.Join(\" \", a)); } }");
            Assert.False(result.Errors.HasErrors);
        }

        public void Dispose() => Directory.Delete(root, true);

        string Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CallaRa.SelfUpgrade.exe");
            // The working folder holds the recorder and is where its args.txt and the SelfLog
            // folder end up.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { WorkingDirectory = work, UseShellExecute = false };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                bool exited = p.WaitForExit(60000);
                if (!exited) p.Kill();
                Assert.True(exited);
            }
            // The recorder may still be running after the self-upgrade program exits, so wait up
            // to 10 seconds for args.txt and 200 ms more for the write.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            return File.ReadAllText(argsFile);
        }

        [Fact]
        public void CopiesDownloadOverInstallAndRestartsUpgradeProgram()
        {
            Directory.CreateDirectory(Path.Combine(download, "bin"));
            File.WriteAllText(Path.Combine(download, "app.dll"), "new");
            File.WriteAllText(Path.Combine(download, "bin", "lib.dll"), "newlib");
            File.WriteAllText(Path.Combine(download, "main.ini"), "downloaded");
            File.WriteAllText(Path.Combine(download, "CallaRa.SelfUpgrade.exe"), "downloaded");
            File.WriteAllText(Path.Combine(install, "app.dll"), "old");
            File.WriteAllText(Path.Combine(install, "main.ini"), "local");

            // The upgrade program is restarted with checkNow followed by the passed-through
            // Visible.
            Assert.Equal("checkNow Visible", Run(download, install, "Visible"));

            // Files and subfolders are copied over the install, but main.ini keeps its local copy
            // and the self-upgrade program itself is not copied; the download folder is removed
            // afterwards.
            Assert.Equal("new", File.ReadAllText(Path.Combine(install, "app.dll")));
            Assert.Equal("newlib", File.ReadAllText(Path.Combine(install, "bin", "lib.dll")));
            Assert.Equal("local", File.ReadAllText(Path.Combine(install, "main.ini")));
            Assert.False(File.Exists(Path.Combine(install, "CallaRa.SelfUpgrade.exe")));
            Assert.False(Directory.Exists(download));
        }

        [Fact]
        public void FailedCopyKeepsDownloadAndReportsSelfUpdateFail()
        {
            Directory.CreateDirectory(Path.Combine(download, "bin"));
            // A file where the subfolder should go makes the copy fail.
            File.WriteAllText(Path.Combine(install, "bin"), "a file");

            // On a failed copy the restart gets self_update_fail after checkNow.
            Assert.Equal("checkNow self_update_fail", Run(download, install));

            // The download is kept, and the error is logged under the working folder's
            // SelfLog/Error.
            Assert.True(Directory.Exists(download));
            var errors = Directory.GetFiles(Path.Combine(work, "SelfLog", "Error"));
            Assert.Contains("升级报错", File.ReadAllText(errors[0]));
        }
    }
}
