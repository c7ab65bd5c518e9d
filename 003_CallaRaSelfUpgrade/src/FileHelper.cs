/*
 * Copies an update directory tree over a target directory and checks whether a file can currently
 * be opened for writing. CopyDirectory recurses through every subdirectory, creating missing
 * targets and overwriting existing files. GetFileStat asks the Win32 _lopen call for read-write
 * access with sharing allowed and reports a failed open as "in use", closing the handle when the
 * open succeeds.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CallaRa.SelfUpgrade
{
    class FileHelper
    {
        public const int OF_READWRITE = 0x00000002; //需要写入的方式打开
        public const int OF_SHARE_DENY_NONE = 0x00000040; //共享读写方式打开文件
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        /// <summary>
        /// 判断文件是否被占用 exe、 dll、bat、 cmd 等可执行文件不允许修改、删除；
        /// doc docx xls xlsx ppt pptx 等 office 文件可以删除，但是不能修改；
        /// rar 、7z、zip 、txt 、htm 、html 、shtml 、html 、asp 、jsp 、php 等文件可以删除或修改。
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        /// <summary>
        /// 关闭句柄
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        public static void CopyDirectory(string sourceDirPath, string saveDirPath)
        {
            try
            {
                if (!Directory.Exists(saveDirPath))
                {
                    Directory.CreateDirectory(saveDirPath);
                }
                string[] files = Directory.GetFiles(sourceDirPath);
                foreach (string filePath in files)
                {
                    // This check runs at every depth, so any file named CallaRa.SelfUpgrade.exe or
                    // main.ini in the source is never copied, and the target's own copies stay as
                    // they are.
                    if (Path.GetFileName(filePath) == "CallaRa.SelfUpgrade.exe" || Path.GetFileName(filePath) == "main.ini") continue;
                    // The path is joined with a literal backslash, so it uses Windows separators.
                    string fileName2 = saveDirPath + "\\" + Path.GetFileName(filePath);
                    System.IO.File.Copy(filePath, fileName2, true);
                }
                string[] directories = Directory.GetDirectories(sourceDirPath);
                foreach (string directoryPath in directories)
                {
                    CopyDirectory(directoryPath, saveDirPath + "\\" + Path.GetFileName(directoryPath));
                }
            }
            catch
            {

                // The bare rethrow keeps the original stack trace. Files copied before the failure
                // stay in the target.
                throw;
            }
        }
        /// <returns>-1文件不存在，1被占用，0没有</returns>
        public static int GetFileStat(string fileFullName)
        {
            // A missing file returns -1 before any open is attempted.
            if (!File.Exists(fileFullName)) return -1;
            IntPtr vHandle = _lopen(fileFullName, OF_READWRITE | OF_SHARE_DENY_NONE);

            // Only the low 32 bits of the handle are compared with -1. For example, a handle of
            // 0xFFFFFFFF becomes -1 and returns 1.
            if (unchecked((int)vHandle.ToInt64()) == HFILE_ERROR.ToInt32())
                return 1;
            CloseHandle(vHandle);
            return 0;
        }
    }
}
