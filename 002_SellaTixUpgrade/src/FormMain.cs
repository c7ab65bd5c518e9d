/*
 * Runs one upgrade check, either from a WinForms window or without showing it. It reads main.ini
 * and asks the version service for the latest version. When that version is newer, it downloads
 * and unpacks the package, updates each configured site in turn and writes the new version back.
 * If the package also carries a newer copy of this program, it starts CallaRa.SelfUpgrade.exe and
 * exits. All work runs synchronously on the calling thread, and ShowStatus pumps messages so the
 * window repaints. The check button's Enabled flag is both the busy marker and the command's
 * CanExecute, so a click pumped during a check cannot start a second one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CallaRa.SelfUpgrade;
using ConfigGuide.Util;
using Newtonsoft.Json;
using SellaTix.Upgrade.Commands;
using SellaTix.Upgrade.Models;
using SellaTix.Upgrade.Utils;

namespace SellaTix.Upgrade
{
    /// <summary>
    /// Upgrade window: status, download progress and a check button. main.ini beside the exe holds,
    /// in [ALL], DALTETEC_APPS (the sites the wizard set up), VERSION (the sites' version) and
    /// UPDATE_URL (the version service). The package is a zip of site\ (copied into each site's
    /// folder), update.sql (run on each site's database) and self\ (this program's new files).
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// Every key this program reads or writes in main.ini lives in this one section.
        /// </summary>
        private const string INISection = "ALL";
        private const string UpdateVersionSql = "INSERT INTO DaltetecVersion (Version) VALUES (@Version)";

        private readonly Label lblStatus = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Bottom };
        private readonly Button btnCheck = new Button { Dock = DockStyle.Bottom, Text = "检查更新" };
        /// <summary>
        /// Used only to add Visible to the self-upgrade command line.
        /// </summary>
        private readonly bool visible;

        public SimpleCommand CheckCommand { get; }

        public FormMain(bool visible, bool selfUpdateFail)
        {
            this.visible = visible;
            Text = "升级程序";
            ClientSize = new Size(360, 120);
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            Controls.Add(btnCheck);
            // Clicks go through CanExecute, which is false while CheckUpdate has the button
            // disabled.
            CheckCommand = new SimpleCommand(o => CheckUpdate(), o => btnCheck.Enabled);
            btnCheck.Click += (s, e) => { if (CheckCommand.CanExecute(null)) CheckCommand.Execute(null); };
            if (selfUpdateFail)
            {
                // In the title: the status line is taken by the check that checkNow starts at once.
                LogHelper.Instance.Error("升级程序自身更新失败");
                Text += " - 升级程序自身更新失败";
            }
        }

        private void ShowStatus(string msg)
        {
            lblStatus.Text = msg;
            LogHelper.Instance.Info(msg);
            // Lets the label repaint while the work blocks the UI thread; it also processes
            // pending clicks.
            Application.DoEvents();
        }

        private void CheckUpdate()
        {
            btnCheck.Enabled = false;
            try
            {
                // Trimmed so the folder, which is quoted on the self-upgrade command line, doesn't
                // end in a backslash that would escape the closing quote.
                string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                UpdateParameter parameter = new UpdateParameter { IniFile = Path.Combine(baseDir, "main.ini") };
                // A missing key yields an empty string, which deserializes to null and so becomes
                // an empty list. Sites that DaltetecAppComparer finds equal are dropped so no site
                // is upgraded twice.
                List<DaltetecApp> apps = (JsonConvert.DeserializeObject<List<DaltetecApp>>(IniHelper.INIGetStringValue(parameter.IniFile, INISection, "DALTETEC_APPS", string.Empty)) ?? new List<DaltetecApp>())
                    .Distinct(new DaltetecAppComparer()).ToList();
                parameter.LocalVersion = IniHelper.INIGetStringValue(parameter.IniFile, INISection, "VERSION", string.Empty);

                ShowStatus("正在检查更新");
                MUpdateVersionParam remote = JsonConvert.DeserializeObject<MUpdateVersionParam>(HttpHelper.DownString(IniHelper.INIGetStringValue(parameter.IniFile, INISection, "UPDATE_URL", string.Empty)));
                // With no reply, both stay null, and IsNewer(null, ...) is false, so the check
                // ends as up to date.
                parameter.RemoteVersion = remote?.Version;
                parameter.ZipUri = remote?.ZipUrl;
                if (!IsNewer(parameter.RemoteVersion, parameter.LocalVersion))
                {
                    ShowStatus($"已是最新版本【{parameter.LocalVersion}】");
                    return;
                }

                ShowStatus($"正在下载【{parameter.RemoteVersion}】");
                string downDir = Path.Combine(baseDir, "download");
                // Leftovers from an earlier run are removed first, since ExtractToDirectory throws
                // when a file it would write already exists.
                if (Directory.Exists(downDir)) Directory.Delete(downDir, true);
                string zipFile = Path.Combine(downDir, "update.zip");
                // ProgressBar.Value throws outside its range, which is 0–100 by default, so the
                // reported percentage is clamped.
                HttpHelper.DownloadFile(parameter.ZipUri, zipFile, p => progressBar.Value = Math.Min(Math.Max(p, 0), 100));
                string packageDir = Path.Combine(downDir, "package");
                ZipFile.ExtractToDirectory(zipFile, packageDir);
                string scriptFile = Path.Combine(packageDir, "update.sql");
                // A package without update.sql still updates files; an empty script is passed on.
                string script = File.Exists(scriptFile) ? File.ReadAllText(scriptFile) : string.Empty;

                foreach (DaltetecApp app in apps)
                {
                    UpdateApp(app, packageDir, script, parameter.RemoteVersion);
                }
                // Written after the loop whether or not each site succeeded, since UpdateApp logs
                // failures instead of throwing.
                IniHelper.INIWriteValue(parameter.IniFile, INISection, "VERSION", parameter.RemoteVersion);
                ShowStatus($"已升级到【{parameter.RemoteVersion}】");

                // remote is non-null here because IsNewer above needed a parsed RemoteVersion.
                if (IsNewer(remote.SelfVersion, Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                {
                    ShowStatus($"正在更新升级程序【{remote.SelfVersion}】");
                    // Example: "C:\app\download\package\self" "C:\app" Visible.
                    string arguments = $"\"{Path.Combine(packageDir, "self")}\" \"{baseDir}\"{(visible ? " Visible" : string.Empty)}";
                    Process.Start(new ProcessStartInfo(Path.Combine(baseDir, "CallaRa.SelfUpgrade.exe"), arguments) { WorkingDirectory = baseDir, UseShellExecute = false });
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                ShowStatus("升级失败：" + ex.Message);
            }
            finally
            {
                // Also runs on the early return and on failure, so the button is usable again.
                btnCheck.Enabled = true;
            }
        }

        /// <summary>
        /// Stops the site, runs the script with the version statement in one transaction, copies the
        /// site files only when that succeeded, and starts the site again in any case.
        /// </summary>
        private void UpdateApp(DaltetecApp app, string packageDir, string script, string version)
        {
            ShowStatus($"正在升级站点【{app.WebAppName}】");
            try
            {
                // The pool and site are stopped before the database and files change.
                IisHelper.AppPoolStop(app.AppPoolName);
                IisHelper.WebSiteStop(app.WebAppName);
                // A missing or unreadable DBConfig.bat throws here. That skips both the script and
                // the copy, but control still reaches the restart below.
                if (!SqlHelper.ExecuteNonQueryTrans(script, ReadConnectionString(app.DirectoryPath), UpdateVersionSql, new[] { new SqlParameter("@Version", version) }))
                {
                    throw new Exception("数据库脚本执行失败");
                }
                string siteDir = Path.Combine(packageDir, "site");
                // Files are copied over the site folder only when the package has a site folder.
                if (Directory.Exists(siteDir)) FileHelper.CopyDirectory(siteDir, app.DirectoryPath);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"站点【{app.WebAppName}】升级失败", ex);
            }
            finally
            {
                // Has its own try so a failed start is logged and the next site is still
                // processed.
                try
                {
                    IisHelper.AppPoolStart(app.AppPoolName);
                    IisHelper.WebSiteStart(app.WebAppName);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error($"站点【{app.WebAppName}】启动失败", ex);
                }
            }
        }

        /// <summary>
        /// The wizard's bin\DBConfig.bat: the connection string with every byte XOR 0x80.
        /// </summary>
        private static string ReadConnectionString(string directoryPath)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(directoryPath, @"bin\DBConfig.bat"));
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ 0x80);
            }
            // Encoding.Default is the system code page, as in IniHelper.
            return Encoding.Default.GetString(bytes);
        }

        private static bool IsNewer(string version, string than)
        {
            // Compares numerically, so "1.10" is newer than "1.9". An unparseable version is never
            // newer. An unparseable or empty "than" makes any parseable version newer, so a blank
            // VERSION always upgrades.
            return Version.TryParse(version, out Version v) && (!Version.TryParse(than, out Version t) || v > t);
        }
    }
}
