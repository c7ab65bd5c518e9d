/*
 * Pager placements; None is the enum's default, zero value.
 */
namespace Galbenia.Web.Script.UI
{
    public enum PagerPosition
    {
        None,
        Top,
        Bottom,
        TopAndBottom,
        LeftAndRight
    }
}
