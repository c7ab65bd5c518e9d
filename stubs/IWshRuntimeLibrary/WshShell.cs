// Stand-in for Windows Script Host's WshShell/IWshShortcut (COM, IWshRuntimeLibrary):
// CreateShortcut(path) and Save() writing a Shell Link (.lnk, MS-SHLLINK) file.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// Always starts a blank shortcut, whereas WSH's CreateShortcut loads the settings of a
        /// .lnk that already exists at that path.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal sealed class WshShortcut : IWshShortcut
    {
        private const int HasName = 0x4, HasWorkingDir = 0x10, HasIconLocation = 0x40, IsUnicode = 0x80, HasExpString = 0x200;

        public WshShortcut(string fullName)
        {
            FullName = fullName;
            WindowStyle = 1;
        }

        public string FullName { get; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }

        /// <summary>Writes the header, the string data and the target in an environment-variable data block.</summary>
        public void Save()
        {
            string icon = IconLocation ?? string.Empty;
            int iconIndex = 0;
            int comma = icon.LastIndexOf(',');
            if (comma >= 0 && int.TryParse(icon.Substring(comma + 1), out iconIndex))
                icon = icon.Substring(0, comma);

            using (var w = new BinaryWriter(File.Create(FullName)))
            {
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(HasName | HasWorkingDir | HasIconLocation | IsUnicode | HasExpString);
                w.Write(0);                 // file attributes
                w.Write(new byte[24]);      // creation, access, write times
                w.Write(0);                 // file size
                w.Write(iconIndex);
                w.Write(WindowStyle);
                w.Write((short)0);          // hot key
                w.Write(new byte[10]);      // reserved
                foreach (string s in new[] { Description, WorkingDirectory, icon })
                {
                    string text = s ?? string.Empty;
                    w.Write((ushort)text.Length);
                    w.Write(Encoding.Unicode.GetBytes(text));
                }
                string target = TargetPath ?? string.Empty;
                // Only this environment-variable block carries the target: the file has no item ID
                // list or link info, both of which WSH writes.
                w.Write(0x314);
                w.Write(unchecked((int)0xA0000001));
                w.Write(Fixed(Encoding.Default.GetBytes(target), 260));
                w.Write(Fixed(Encoding.Unicode.GetBytes(target), 520));
                w.Write(0);                 // terminal block
            }
        }

        private static byte[] Fixed(byte[] bytes, int length)
        {
            var result = new byte[length];
            Array.Copy(bytes, result, Math.Min(bytes.Length, length - 2));
            return result;
        }
    }
}
