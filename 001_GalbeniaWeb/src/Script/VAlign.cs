/*
 * Lists vertical alignment choices; Default is the first value, so zero.
 */
namespace Galbenia.Web.Script
{
    public enum VAlign
    {
        Default, Top, Middle, Bottom
    }
}
