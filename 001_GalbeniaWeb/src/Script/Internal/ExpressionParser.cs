/*
 * The parser turns script text into IExpression trees. ParseParts walks the text with IndexOf,
 * cutting out constants and passing each ${...} body, whose end FindEnd locates, to
 * ParseExpression. The nested Parser is a one-pass cursor over that body: ParsePrimary reads one
 * literal, keyword or variable together with its .name and [literal] steps. ParseExpression then
 * requires nothing but whitespace after that, so operators and longer expressions are rejected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// The scripts' expression language. Text without "${" is a constant; "${...}" alone gives
    /// the expression's value; text mixing both gives a string. Inside ${ }: variables with
    /// .Property and [key] steps, 'text' or "text", numbers, true, false, null.
    /// </summary>
    internal static class ExpressionParser
    {
        /// <summary>Splits text into constant and ${...} parts (each part is kept in order).</summary>
        public static List<IExpression> ParseParts(string text)
        {
            List<IExpression> parts = new List<IExpression>();
            int pos = 0;
            while (pos < text.Length)
            {
                // The search is ordinal, so culture rules never affect how "${" is matched.
                int start = text.IndexOf("${", pos, StringComparison.Ordinal);
                if (start < 0)
                {
                    // When no "${" is left, the rest of the text is one constant; for "a${x}b" the
                    // last part is the constant "b".
                    parts.Add(new ConstantExpression(text.Substring(pos)));
                    break;
                }
                // This skips an empty constant when "${" starts the text or directly follows a
                // closing brace.
                if (start > pos)
                {
                    parts.Add(new ConstantExpression(text.Substring(pos, start - pos)));
                }
                // For "a${x}b": start=1, the search begins at 3, end=4, the body is
                // Substring(3,1)="x", and pos becomes 5.
                int end = FindEnd(text, start + 2);
                if (end < 0)
                {
                    throw new ScriptException("表达式缺少“}”: " + text);
                }
                parts.Add(ParseExpression(text.Substring(start + 2, end - start - 2)));
                pos = end + 1;
            }
            return parts;
        }

        public static IExpression Parse(string text)
        {
            if (text.IndexOf("${", StringComparison.Ordinal) < 0)
            {
                return new ConstantExpression(text);
            }
            List<IExpression> parts = ParseParts(text);
            // A lone part is returned as it is, so its value is not forced into a string the way
            // CompositeExpression would force it.
            return parts.Count == 1 ? parts[0] : new CompositeExpression(parts.ToArray(), text);
        }

        /// <summary>The closing brace, skipping braces inside quoted text.</summary>
        private static int FindEnd(string text, int pos)
        {
            // Holds the quote character that is open, or '\0' outside quotes; a brace inside 'a}b'
            // therefore does not end the expression.
            char quote = '\0';
            for (int i = pos; i < text.Length; i++)
            {
                char ch = text[i];
                if (quote != '\0')
                {
                    // There is no escape handling: the next matching quote always closes the
                    // quoted text.
                    if (ch == quote) quote = '\0';
                }
                else if (ch == '\'' || ch == '"')
                {
                    quote = ch;
                }
                else if (ch == '}')
                {
                    return i;
                }
            }
            // Returns -1 when the text is unterminated, which ParseParts reports as a missing
            // closing brace.
            return -1;
        }

        public static IExpression ParseExpression(string text)
        {
            Parser parser = new Parser(text);
            // Only one primary is read; for "a b", Take skips to 'b' and stops, so the AtEnd check
            // fails and the error points at character 3.
            IExpression expression = parser.ParsePrimary();
            parser.SkipSpace();
            if (!parser.AtEnd)
            {
                throw parser.Error();
            }
            return expression;
        }

        private class Parser
        {
            private readonly string text;
            private int pos;

            public Parser(string text)
            {
                this.text = text;
            }

            public bool AtEnd { get { return pos >= text.Length; } }

            public ScriptException Error()
            {
                // pos is 0-based, so the message counts characters from 1.
                return new ScriptException("表达式“${" + text + "}”在第 " + (pos + 1) + " 个字符处有误");
            }

            public void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            }

            /// <summary>
            /// Whitespace is skipped even when the token does not match, so pos can move forward
            /// although nothing is taken.
            /// </summary>
            private bool Take(string token)
            {
                SkipSpace();
                if (string.CompareOrdinal(text, pos, token, 0, token.Length) == 0)
                {
                    pos += token.Length;
                    return true;
                }
                return false;
            }

            public IExpression ParsePrimary()
            {
                SkipSpace();
                if (AtEnd) throw Error();
                char ch = text[pos];
                // A leading quote means a string and a digit or '-' means a number; anything else
                // must be a name.
                if (ch == '\'' || ch == '"' || char.IsDigit(ch) || ch == '-')
                {
                    return new ConstantExpression(ParseLiteral());
                }
                string name = ParseName();
                // Keywords are compared only after a whole name is read, so "trueValue" is a
                // variable and not the constant true.
                if (name == "true") return new ConstantExpression(true);
                if (name == "false") return new ConstantExpression(false);
                if (name == "null") return new ConstantExpression(null);
                List<object> steps = new List<object>();
                while (true)
                {
                    // Each step is stored as an object: a string for .name, a string or number for
                    // [literal], kept in the order they appear.
                    if (Take("."))
                    {
                        SkipSpace();
                        steps.Add(ParseName());
                    }
                    else if (Take("["))
                    {
                        SkipSpace();
                        // An index must be a literal, so [i] fails: no digits are read, and the
                        // empty number parses as nothing.
                        steps.Add(ParseLiteral());
                        if (!Take("]")) throw Error();
                    }
                    else break;
                }
                return new VariableExpression(name, steps.ToArray());
            }

            private string ParseName()
            {
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '$')) pos++;
                // Rejects an empty name and a name that starts with a digit, such as one written
                // after a dot.
                if (pos == start || char.IsDigit(text[start])) throw Error();
                return text.Substring(start, pos - start);
            }

            /// <summary>A quoted string, or a number: int, long, or decimal with a point.</summary>
            private object ParseLiteral()
            {
                if (AtEnd) throw Error();
                char quote = text[pos];
                if (quote == '\'' || quote == '"')
                {
                    // The string ends at the next matching quote, so 'it''s' yields "it" and the
                    // leftover text then fails in ParseExpression.
                    int end = text.IndexOf(quote, pos + 1);
                    if (end < 0) throw Error();
                    string value = text.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                    return value;
                }
                int start = pos;
                // Digits and points are taken greedily; a lone '-' leaves "-", which no TryParse
                // accepts.
                if (text[pos] == '-') pos++;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                string number = text.Substring(start, pos - start);
                int i;
                long l;
                decimal d;
                // The smallest type wins: "5" gives an int, "3000000000" a long, "1.5" a decimal,
                // and "1.2.3" fails all three.
                if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i)) return i;
                if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
                if (decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return d;
                throw Error();
            }
        }
    }
}
