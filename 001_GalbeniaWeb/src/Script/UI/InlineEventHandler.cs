/*
 * Turns inline event text of the form #{...} into a JavaScript function that takes sender. Parse
 * trims the text and, only when it starts with '#', hands the inner part to InlineEventParser.
 * Eval rewrites each word through DoMatchEval and wraps the result, and the useForm flag set
 * during that rewrite decides whether a form variable is declared.
 */
using System;
using System.Text.RegularExpressions;
namespace Galbenia.Web.Script.UI {


	public static class InlineEventHandler {

		/// <summary>
		/// Returns true and replaces script with the generated function when the text begins with
		/// '#'; otherwise it returns false and script is only trimmed. A '#' script of three
		/// characters or fewer, such as "#{}", is rejected.
		/// </summary>
		public static bool Parse(ref string script) {

			if (script == null) throw new ArgumentNullException("script");
			script = script.Trim();

			int length = script.Length;

			if (length >= 1 && script[0] == '#') {
				if (length <= 3 || script[1] != '{' || script[length - 1] != '}') {
					throw new ArgumentException("内联事件脚本“" + script + "”语法错，请用“#{”开始、用“}”结束");
				}
				script = new InlineEventParser(script.Substring(2, length - 3).Trim()).Eval();
				return true;
			}
			return false;
		}

		private class InlineEventParser {

			private String script;
			private int length;
			private bool useForm;

			public InlineEventParser(String script) {
				this.script = script;
				this.length = script.Length;
			}

			/// <summary>
			/// For the inner text name.value, name becomes form.name and sets useForm, and value
			/// follows a dot so it becomes get_value(). The result is function(sender) {var
			/// form=sender.get_form(); form.name.get_value();}.
			/// </summary>
			public String Eval() {
				String body = regex.Replace(this.script, DoMatchEval);
				//
				// 检查是否有分号
				//
				if (body[body.Length - 1] != ';') body += ';';

				//
				// 常用用 sender 取得一些值
				//
				if (useForm) body = "var form=sender.get_form(); " + body;

				return Build(body);
			}

			private static String Build(String body) {
				return "function(sender) {" + body + "}";
			}

			private static readonly Regex regex = new Regex(@"\w+", RegexOptions.Compiled);

			private String DoMatchEval(Match match) {

				String value = match.Value;
				int begin = match.Index;

				// '\0' marks that no character comes before or after the word.
				char prevChar = begin > 0 ? script[begin - 1] : '\0';
				int valueLength = value.Length;
				int nextPos = begin + valueLength;
				char nextChar = nextPos <= this.length - 1 ? script[nextPos] : '\0';

				// 跳过单引号内容
				if (GetIsInQuoted(begin, valueLength)) {
					return value;
				}
				// 特殊标识不处理
				if (value == "form") {
					// Leaves the word unchanged but still makes Eval declare form.
					useForm = true;
					return value;
				}
				// Function calls, words after $ and words right after a quote are kept as they
				// are.
				if (nextChar == '(' || prevChar == '$' || prevChar == '\'' || prevChar == '"') return value;

				if (prevChar == '.') {
					return "get_" + value + "()";
				}
				if (GetIsControlId(value)) {
					useForm = true;
					return "form." + value;
				}
				return value;
			}

			/// <summary>
			/// Any word starting with a letter or underscore is treated as a control id except
			/// sender and JavaScript keywords or literals; numbers fail the first-character check.
			/// </summary>
			private bool GetIsControlId(String s) {
				char ch = s[0];
				if (ch != '_' && (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z')) {
					return false;
				}
				if (s == "sender" || Array.IndexOf(jsKeywords, s) >= 0) {
					return false;
				}
				return true;
			}

			private static readonly String[] jsKeywords = {
				"true", "false", "null", "undefined", "this", "var", "let", "const", "return",
				"new", "delete", "typeof", "instanceof", "in", "of", "void", "if", "else",
				"for", "while", "do", "break", "continue", "switch", "case", "default",
				"try", "catch", "finally", "throw", "function", "with", "debugger", "NaN", "Infinity"
			};

			/// <summary>
			/// Treats a word as quoted when any single quote occurs anywhere before it and any
			/// single quote occurs anywhere after it; double quotes are not considered.
			/// </summary>
			private bool GetIsInQuoted(int index, int length) {
				bool hasBeginQuote = false;

				for (int i = index - 1; i >= 0; i--) {
					if (script[i] == '\'') {
						hasBeginQuote = true;
						break;
					}
				}
				if (hasBeginQuote) {
					for (int i = index + length; i < script.Length; i++) {
						if (script[i] == '\'') {
							return true;
						}
					}
				}
				return false;
			}
		}
	}
}
