/*
 * A Link with no members added or overridden.
 */
namespace Galbenia.Web.Script.Content
{
    public class ImageLink : Link
    {
    }
}
