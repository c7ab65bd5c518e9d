namespace Galbenia.Web.Script.Doc.CodeToHtml
{
    /// <summary>
    /// A source language's patterns for showing code as HTML.
    /// </summary>
    abstract class CodeFormat
    {
        protected abstract string CommentRegEx { get; }

        protected abstract string StringRegEx { get; }
    }
}
