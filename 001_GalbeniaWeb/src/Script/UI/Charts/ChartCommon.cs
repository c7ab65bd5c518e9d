using System.Drawing;

namespace Galbenia.Web.Script.UI.Charts
{
    public static class ChartCommon
    {
        /// <summary>
        /// "#RRGGBB", "#RGB" or a color name; empty gives Color.Empty.
        /// </summary>
        public static Color ToColor(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Color.Empty;
            }
            return ColorTranslator.FromHtml(value.Trim());
        }
    }
}
