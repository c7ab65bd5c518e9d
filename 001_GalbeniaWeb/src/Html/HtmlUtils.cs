namespace Galbenia.Web.Html
{
    public static partial class HtmlUtils
    {
        /// <summary>The non-empty class names joined with spaces; null when there is none.</summary>
        public static string JoinCssClass(params string[] cssClasses)
        {
            string result = null;
            foreach (string cssClass in cssClasses)
            {
                if (!string.IsNullOrEmpty(cssClass))
                {
                    result = result == null ? cssClass : result + " " + cssClass;
                }
            }
            return result;
        }
    }
}
