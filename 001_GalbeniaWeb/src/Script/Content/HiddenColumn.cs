/*
 * A TextColumn with no members added or overridden.
 */
namespace Galbenia.Web.Script.Content
{
    public class HiddenColumn : TextColumn
    {
    }
}
