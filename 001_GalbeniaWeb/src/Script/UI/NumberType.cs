/*
 * Three number kinds; Float is the enum's default, zero value.
 */
namespace Galbenia.Web.Script.UI
{
    public enum NumberType
    {
        Float,
        Int,
        PositiveInt
    }
}
