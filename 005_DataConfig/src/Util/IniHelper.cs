using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ConfigGuide.Util
{
    /// <summary>
    /// Reads and writes INI files ([section] lines, key=value lines) in managed code, with the
    /// system code page, as the Windows profile functions did.
    /// </summary>
    public static class IniHelper
    {
        /// <summary>
        /// The value of key in section, trimmed; defaultValue when the file, section or key is missing.
        /// </summary>
        public static string INIGetStringValue(string file, string section, string key, string defaultValue)
        {
            if (!File.Exists(file))
            {
                return defaultValue;
            }
            string current = null;
            foreach (string line in File.ReadAllLines(file, Encoding.Default))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    current = text.Substring(1, text.Length - 2).Trim();
                    continue;
                }
                int eq = text.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(text.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return text.Substring(eq + 1).Trim();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets key in section, replacing its line, or adding the key (and the section) when
        /// missing; the file is created when it doesn't exist.
        /// </summary>
        public static void INIWriteValue(string file, string section, string key, string value)
        {
            var lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file, Encoding.Default) : new string[0]);
            string current = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    current = text.Substring(1, text.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                int eq = text.IndexOf('=');
                if (eq > 0 && string.Equals(text.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    lines[i] = key + "=" + value;
                    Write(file, lines);
                    return;
                }
                if (text.Length > 0)
                {
                    sectionEnd = i + 1;
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            Write(file, lines);
        }

        /// <summary>CRLF lines in the system code page, without a byte order mark.</summary>
        private static void Write(string file, List<string> lines)
        {
            File.WriteAllBytes(file, Encoding.Default.GetBytes(string.Join("\r\n", lines) + "\r\n"));
        }
    }
}
