using System;
using System.Text;

namespace Galbenia.Common
{
    public static partial class StringUtils
    {
        public static string[] TrimAll(string[] items)
        {
            string[] result = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = items[i] != null ? items[i].Trim() : null;
            }
            return result;
        }

        /// <summary>A hash of the text that is the same on every runtime and machine (CRC32, hex).</summary>
        public static string GetHashCode(string text)
        {
            CRCTool crc = new CRCTool();
            crc.Init(CRCTool.CRCCode.CRC32);
            return crc.crctablefast(Encoding.UTF8.GetBytes(text ?? string.Empty)).ToString("x8");
        }

        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool EqualsIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Length in bytes as file names store it (UTF-8).</summary>
        public static int GetByteLength(string text)
        {
            return string.IsNullOrEmpty(text) ? 0 : Encoding.UTF8.GetByteCount(text);
        }

        /// <summary>The longest start of the text within the byte count, never splitting a character.</summary>
        public static string SubstringByByte(string text, int byteCount)
        {
            int bytes = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int size = Encoding.UTF8.GetByteCount(text.Substring(i, char.IsHighSurrogate(text[i]) && i + 1 < text.Length ? 2 : 1));
                if (bytes + size > byteCount)
                {
                    return text.Substring(0, i);
                }
                bytes += size;
                if (char.IsHighSurrogate(text[i]))
                {
                    i++;
                }
            }
            return text;
        }
    }
}
