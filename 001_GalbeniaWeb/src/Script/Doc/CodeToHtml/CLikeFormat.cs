/*
 * Supplies comment and string patterns for C-like languages: block and line comments, plain or
 * @-verbatim double-quoted strings, and single-quoted literals.
 */
namespace Galbenia.Web.Script.Doc.CodeToHtml
{
    abstract class CLikeFormat : CodeFormat
    {
        protected override string CommentRegEx
        {
            get { return @"/\*.*?\*/|//.*?(?=\r|\n)"; }
        }

        protected override string StringRegEx
        {
            get { return @"@?""""|@?"".*?(?!\\).""|''|'.*?(?!\\).'"; }
        }
    }
}
