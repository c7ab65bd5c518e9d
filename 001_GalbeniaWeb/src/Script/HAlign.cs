/*
 * Horizontal alignment; HtmlTextWriter writes Default as no align attribute.
 */
namespace Galbenia.Web.Script
{
    public enum HAlign
    {
        Default, Left, Center, Right
    }
}
