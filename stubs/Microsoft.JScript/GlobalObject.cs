// Stand-in for Microsoft.JScript.dll (not in Mono): only GlobalObject.unescape, which
// Galbenia.Web's Excel export calls, with the JavaScript unescape rules.
using System.Globalization;
using System.Text;

namespace Microsoft.JScript
{
    public static class GlobalObject
    {
        /// <summary>
        /// Decodes %XX and %uXXXX escapes; anything else, a malformed escape included, is kept.
        /// </summary>
        public static string unescape(object @string)
        {
            string s = @string == null ? "undefined" : @string.ToString();
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                int code;
                if (c == '%')
                {
                    if (i + 5 < s.Length && s[i + 1] == 'u' && int.TryParse(s.Substring(i + 2, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                    {
                        sb.Append((char)code);
                        i += 5;
                        continue;
                    }
                    if (i + 2 < s.Length && int.TryParse(s.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                    {
                        sb.Append((char)code);
                        i += 2;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
