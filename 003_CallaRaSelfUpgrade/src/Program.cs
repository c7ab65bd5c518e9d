/*
 * Entry point for the self-upgrade step. It takes a source directory and an optional target, which
 * defaults to the current directory. It kills CallaRa.PlugInUpgrade processes, copies the source
 * over the target, then deletes the source. Afterwards it relaunches CallaRa.PlugInUpgrade.exe if
 * none is running, passing checkNow plus flags for failure and visibility. Errors are logged, not
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace CallaRa.SelfUpgrade
{
    class Program
    {
        static void Main(string[] args)
        {

            bool isSuccess = false;
            try
            {
                if (args != null && args.Any())
                {
                    string from = args[0];
                    string to = args.Length > 1 ? args[1] : Environment.CurrentDirectory;
                    // With no arguments or a missing directory, nothing is copied, isSuccess stays
                    // false and the relaunch carries self_update_fail.
                    if (Directory.Exists(from) && Directory.Exists(to))
                    {
                        var processes = Process.GetProcessesByName("CallaRa.PlugInUpgrade");
                        foreach (var process in processes)
                        {
                            process.Kill();
                        }
                        // This gives the killed processes time to exit and release their files
                        // before they are overwritten.
                        Thread.Sleep(1000);
                        FileHelper.CopyDirectory(from, to);
                        // This is set before the delete, so a failed delete still counts as a
                        // successful upgrade; the error is only logged.
                        isSuccess = true;
                        Directory.Delete(from, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("升级报错:" + ex.Message);
            }
            finally
            {
                try
                {
                    Thread.Sleep(800);
                    var processes = Process.GetProcessesByName("CallaRa.PlugInUpgrade");
                    if (processes.Length == 0)
                    {
                        // For example, a failed copy with "visible" in args produces "checkNow
                        // self_update_fail Visible".
                        Process.Start("CallaRa.PlugInUpgrade.exe", arguments: $"checkNow{(isSuccess ? string.Empty : " self_update_fail")}{(args != null && args.Contains("Visible", StringComparer.CurrentCultureIgnoreCase) ? " Visible" : string.Empty)}");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("启动报错:" + ex.Message);
                }
            }


        }
    }
}
