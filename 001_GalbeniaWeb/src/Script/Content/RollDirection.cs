/*
 * Lists four roll directions: Up, Down, Left and Right.
 */
namespace Galbenia.Web.Script.Content
{
    public enum RollDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
