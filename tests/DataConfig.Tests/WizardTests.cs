/*
 * Starts DataConfig.exe under Mono on a private Xvfb display. It polls the display's window tree
 * until a viewable window with the expected text appears, and kills both processes afterwards. A
 * theory checks that step one refuses each empty field with its own message and stays on step 1.
 * The assembly attribute turns off parallel test runs for this assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataConfig.Tests
{
    public class StartTests
    {
        [Fact]
        public void ReadmeStartShowsStepOne()
        {
            // A display of its own, so the windows of the wizards driven in this process don't count.
            var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // With -displayfd 1, Xvfb writes the display number it picked to stdout once it is
                // ready. Reading that line therefore both names the display and waits for it.
                string display = ":" + xvfb.StandardOutput.ReadLine();
                var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataConfig.exe");
                var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
                // MONO_IOMAP=all lets Mono match file paths regardless of case and separator.
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                psi.EnvironmentVariables["DISPLAY"] = display;
                using (var p = Process.Start(psi))
                {
                    try
                    {
                        bool shown = false;
                        // Polls up to 300 times at 100 ms intervals, about 30 seconds. It stops
                        // early once the window is shown or the process has exited.
                        for (int i = 0; i < 300 && !shown && !p.HasExited; i++, Thread.Sleep(100))
                            shown = ViewableWindows(display).Contains("数据库连接");
                        Assert.True(shown);
                    }
                    finally
                    {
                        if (!p.HasExited) p.Kill();
                    }
                }
            }
            finally
            {
                xvfb.Kill();
                xvfb.WaitForExit();
            }
        }

        /// <summary>Names of the mapped X windows (Mono gives each control a window named by its text).</summary>
        static List<string> ViewableWindows(string display)
        {
            var names = new List<string>();
            string tree = RunTool("xwininfo", "-display " + display + " -root -tree");
            foreach (string line in tree.Split('\n'))
            {
                // Only lines that carry a quoted name are used. The window id is the first token
                // of the trimmed line, and a second xwininfo call per window tells whether it is
                // viewable.
                int q = line.IndexOf('"');
                if (q < 0) continue;
                string id = line.Trim().Split(' ')[0];
                if (RunTool("xwininfo", "-display " + display + " -id " + id).Contains("IsViewable"))
                    names.Add(line.Substring(q + 1, line.IndexOf('"', q + 1) - q - 1));
            }
            return names;
        }

        static string RunTool(string file, string args)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                // All output is read before WaitForExit, so the tool cannot block on a full pipe
                // while the test waits for it to exit.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Theory]
        [InlineData("Txt_ServerName", "连接服务器名称不能为空")]
        [InlineData("txtUser", "数据库用户名不能为空")]
        [InlineData("txtPassword", "数据库用户密码不能为空")]
        public void StepOneRefusesAnEmptyField(string field, string message)
        {
            using (var wizard = Wizard.Start())
            {
                Assert.Equal(1, wizard.Step);
                // The password is filled in so that only the field under test is empty and exactly
                // one message comes back.
                wizard.Set("txtPassword", SqlServerStandInProcess.Password);
                wizard.Set(field, "");
                Assert.Equal(new[] { message }, wizard.Next());
                Assert.Equal(1, wizard.Step);
            }
        }
    }
}
