/*
 * Where an element floats: nowhere, to the left, or right.
 */
namespace Galbenia.Web.Script
{
    public enum FloatPosition
    {
        None, Left, Right
    }
}
