/*
 * Holds shared UI and path helpers. The window helper removes the Close item from a window's
 * system menu through User32. The message-box helpers show a note or ask yes/no. The folder
 * helpers derive SysTools and Program paths from the executing assembly's folder and its parent.
 */
using ConfigGuide.Util;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConfigGuide
{
    internal class Constants
    {
        /// <summary>
        /// "(local)" is SQL Server's alias for the default instance on this machine.
        /// </summary>
        public const string DEFAULT_SERVER = "(local)";
    }

    internal static class Utilities
    {
        /// <summary>
        /// Win32 system-menu command IDs and the MF_REMOVE flag passed to RemoveMenu.
        /// </summary>
        private const int
                SC_RESTORE = 0xF120,
                SC_MOVE = 0xF010,
                SC_SIZE = 0xF000,
                SC_MINIMIZE = 0xF020,
                SC_MAXIMIZE = 0xF030,
                SC_CLOSE = 0xF060,
                MF_REMOVE = 0x1000;

        /// <summary>
        /// 获取系统菜单句柄
        /// </summary>
        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        extern static IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        extern static int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        public static void DisableCloseButton(IntPtr hWnd)
        {
            // With bRevert 0, GetSystemMenu returns the window's menu handle so it can be changed.
            IntPtr closeMenu = GetSystemMenu(hWnd, 0);
            // Without MF_BYPOSITION, the second argument is read as a command ID, so SC_CLOSE
            // removes the Close item. The return value is ignored.
            RemoveMenu(closeMenu, SC_CLOSE, MF_REMOVE);
        }

        /// <summary>
        /// 显示一个消息框
        /// </summary>
        public static void ShowAlert(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static bool ShowQuery(string message)
        {
            DialogResult dr = System.Windows.Forms.MessageBox.Show(message, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // Only Yes gives true. No, or any other result, gives false.
            return dr == DialogResult.Yes;
        }

        #region 目录结构

        public static string GetApplicationFolder()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public static string GetSysToolFolder()
        {
            // SysTools sits inside the application folder.
            return Path.Combine(GetApplicationFolder(), "SysTools");
        }

        public static string GetProgramFolder()
        {
            // Program is a sibling of the application folder, under its parent.
            return Path.Combine(GetProgramFolderUp(), "Program");
        }

        /// <summary>
        /// Drops the last path segment and keeps a trailing separator, so C:\App\Bin gives C:\App\ (and
        /// /opt/App/Bin gives /opt/App/ on Mono).
        /// At a drive root, C:\ stays C:\.
        /// </summary>
        public static string GetProgramFolderUp()
        {
            string _folder = GetApplicationFolder();
            // Both the backslash and the platform separator count as split points. On Windows they
            // are the same character.
            String[] strarr = _folder.Split(("\\" + Path.DirectorySeparatorChar).ToCharArray());
            String applicationFolder = String.Empty;
            for (int i = 0; i < strarr.Length - 1; i++)
            {
                // On Unix the first segment is empty, so the loop starts the result with "/".
                applicationFolder += strarr[i];
                applicationFolder += Path.DirectorySeparatorChar;
            }
            return applicationFolder;
        }

        #endregion 目录结构
    }
}
