/*
 * A position setting with a single value, Default, and no others.
 */
namespace Galbenia.Web.Script
{
    public enum Position
    {
        Default
    }
}
