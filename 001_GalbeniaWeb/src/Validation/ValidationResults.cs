/*
 * Collects failed validations as key and message pairs in the order they were added, keeping
 * duplicates; an empty list means the result is valid.
 */
using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 验证结果：每条为未通过验证的键和消息。
    /// </summary>
    public class ValidationResults
    {
        private readonly List<KeyValuePair<string, string>> results = new List<KeyValuePair<string, string>>();

        public bool IsValid
        {
            get { return results.Count == 0; }
        }

        public int Count
        {
            get { return results.Count; }
        }

        internal void AddResult(string key, string message)
        {
            results.Add(new KeyValuePair<string, string>(key, message));
        }

        /// <summary>
        /// One message per line.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var result in results)
            {
                // Only the messages are written, without keys, joined by '\n' with no trailing
                // newline; with no results the text is empty.
                if (sb.Length > 0)
                {
                    sb.Append('\n');
                }
                sb.Append(result.Value);
            }
            return sb.ToString();
        }
    }
}
