// Stands in for the NPinyin library (not served here): the pinyin initials of a text, found from
// the GB2312 code of each character (level-1 hanzi are ordered by their pinyin).
using System.Text;

namespace NPinyin
{
    public static class Pinyin
    {
        // First GB2312 code of each initial's range, and the end of level 1.
        static readonly int[] m_arrStart = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        const string m_strInitials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>The upper-case pinyin initial of each hanzi; other characters stay, upper-cased.</summary>
        public static string GetInitials(string text, Encoding encoding)
        {
            if (string.IsNullOrEmpty(text)) return text;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                byte[] bytes = encoding.GetBytes(c.ToString());
                char initial = c;
                if (bytes.Length == 2)
                {
                    int code = bytes[0] << 8 | bytes[1];
                    for (int i = 0; i < m_strInitials.Length; i++)
                    {
                        if (code >= m_arrStart[i] && code < m_arrStart[i + 1]) { initial = m_strInitials[i]; break; }
                    }
                }
                sb.Append(char.ToUpperInvariant(initial));
            }
            return sb.ToString();
        }
    }
}
